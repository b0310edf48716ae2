/*
 * Sends this team's commands through GameClient instead of running them locally. Each command
 * becomes a JSON MakeAction message and sets m_WaitReq. While the flag is set, UpdateAction
 * returns false until Command.Buffer.Process returns true, which clears it. Only with no pending
 * request and nothing processed does control reach the base UpdateAction.
 */
using UnityEngine;
using System;

using LitJson;

using Network;
using Action;
using Shared.Scripts.Network;

[AddComponentMenu("Scripts/Common/PlayerHost")]
public class PlayerHost : PlayerManual
{
    /// <summary>
    /// Set after every sent command; cleared when Command.Buffer.Process handles something.
    /// </summary>
    bool m_WaitReq = false;

    /// <summary>
    /// Runs once before the type is first used, so the exporter is registered before any command is
    /// built.
    /// </summary>
    static PlayerHost()
    {
        // A Vector3 goes into the actions as its x, y and z alone.
        JsonMapper.RegisterExporter<Vector3>((_Vector, _Writer) => {
            _Writer.WriteObjectStart();
            _Writer.WritePropertyName("x"); _Writer.Write(_Vector.x);
            _Writer.WritePropertyName("y"); _Writer.Write(_Vector.y);
            _Writer.WritePropertyName("z"); _Writer.Write(_Vector.z);
            _Writer.WriteObjectEnd();
        });
    }

    public override bool UpdateAction()
    {
        if(Command.Buffer.Process(this)) {
            m_WaitReq = false;
            return false;
        }

        if(m_WaitReq) {
            return false;
        }

        return base.UpdateAction();
    }

    //-----------------------------------------------------------

    public override void ChangeTurn()
    {
        var data = new JsonData();
        data["Action"] = "ChangeTurn";
        GameClient.instance.Send(new MakeAction( data.ToJson() ));
        m_WaitReq = true;
    }

    //-----------------------------------------------------------

    public override void MobileMove(Mobile _Mobile, Vector3 _DstPoint, Vector3 _DstView)
    {
        var data = new JsonData();
        data["Action"] = "MobileMove";
        data["Mobile"] = _Mobile.Serial.Value;
        // The ToJson and ToObject round trip turns the vector into a JsonData object through the
        // exporter, so (1, 2, 3) nests as an object with x, y and z rather than as a string.
        data["DstPoint"] = JsonMapper.ToObject( JsonMapper.ToJson( _DstPoint ) );
        data["DstView"] = JsonMapper.ToObject ( JsonMapper.ToJson( _DstView ) );

        GameClient.instance.Send(new MakeAction( data.ToJson() ));
        m_WaitReq = true;
    }

    public override bool MobileAttack(Mobile _Mobile, Mobile _Target)
    {
        var data = new JsonData();
        data["Action"] = "MobileAttack";
        data["Mobile"] = _Mobile.Serial.Value;
        data["Target"] = _Target.Serial.Value;

        GameClient.instance.Send(new MakeAction( data.ToJson() ));
        m_WaitReq = true;

        // True means only that the request was sent; whether the attack succeeds is not known
        // here.
        return true;
    }

    public override bool MobileUseItem(Mobile _Mobile, Item.Item _Item)
    {
        var data = new JsonData();
        data["Action"] = "MobileUseItem";
        data["Mobile"] = _Mobile.Serial.Value;
        data["Item"] = _Item.Serial.Value;

        GameClient.instance.Send(new MakeAction( data.ToJson() ));
        m_WaitReq = true;

        return true;
    }
}

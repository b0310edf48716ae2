/*
 * Command carrying one JSON action that Process parses and forwards to the matching Inner method
 * of the given player. The Action field picks the case. Mobile, Target and Item hold serials
 * looked up with Find, and DstPoint and DstView are read as Vector3.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Command
{
    public class MakeAction : ICommand
    {
        private string m_Action;

        public MakeAction(string _Action)
        {
            m_Action = _Action;
        }

        private static Dictionary<string, int> ac;

        public bool Process(PlayerBase _Player)
        {
            Debug.Log("Process action: " + m_Action);

            try
            {
                LitJson.JsonData data = LitJson.JsonMapper.ToObject(m_Action);

                // ChangeTurn and MobileMove always report true; the other cases return the
                // player's result.
                switch (data["Action"].ToString())
                {
                    case "ChangeTurn":
                        _Player.InnerChangeTurn();
                        return true;

                    case "MobileMove":
                        // For {"Action":"MobileMove","Mobile":12,...}, serial 12 is read as int,
                        // cast to Serial and looked up; both vectors are turned back to JSON and
                        // mapped to Vector3.
                        _Player.InnerMobileMove(
                            Mobile.Find((Shared.Scripts.Common.Serial)(int)data["Mobile"]),
                            LitJson.JsonMapper.ToObject<Vector3>(data["DstPoint"].ToJson()),
                            LitJson.JsonMapper.ToObject<Vector3>(data["DstView"].ToJson()));
                        return true;

                    case "MobileAttack":
                        return _Player.InnerMobileAttack(
                            Mobile.Find((Shared.Scripts.Common.Serial)(int)data["Mobile"]),
                            Mobile.Find((Shared.Scripts.Common.Serial)(int)data["Target"]));

					case "MobileUseItem":
						return _Player.InnerMobileUseItem(
							Mobile.Find((Shared.Scripts.Common.Serial)(int)data["Mobile"]),
							Item.Item.Find((Shared.Scripts.Common.Serial)(int)data["Item"]));
                    default:
                        Debug.LogError("Invalid action command: " + m_Action);
                        return false;
                }
            }
            catch (System.Exception e)
            {
                // Any exception while parsing or running is logged with the raw text and gives
                // false, as for an unknown action name.
                Debug.LogError("Invalid action command: " + m_Action);
                return false;
            }
        }
    }
}

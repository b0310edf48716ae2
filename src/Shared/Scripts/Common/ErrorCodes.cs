/*
 * Byte status codes for battle and friend requests. 0 is success and 255 is an internal error.
 */
namespace Shared.Scripts.Common
{
    public class ErrorCodes
    {
        public static byte ERR_OK = 0;
        public static byte NO_BATTLE_TO_CONTINUE = 1;
        public static byte FRIEND_ACCOUNT_NOT_FOUND = 2;
        public static byte FRIEND_ALREADY_FRIENDS = 3;
        public static byte FRIEND_ALREADY_INVITED = 4;


        public static byte INTERNAL_ERROR = 255;
    }
}

/*
 * Builds an error string by adding a Type and a Code, and passes it to the SlotGDK Error callback.
 */
using UnityEngine;

namespace QUAVATO
{
    public class ErrorCode
    {
        public enum Type
        {
            ParseError = 100,
            InitError = 200,
        }

        public enum Code
        {
            StartGame = 1,
            Spin = 2,
            FeverGame = 3
        }

        public static void SendErrorCodeEvent(Type type, Code code)
        {
            // The sum is done on the ints, so ParseError with Spin gives 100 + 2, the string
            // "102".
            var Error = ((int)type + (int)code).ToString();
            // With no Error listener set, the null-conditional call skips the invoke.
            SlotGDK.Instance.Error?.Invoke(Error);
        }

    }
}

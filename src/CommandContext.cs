using UnityEngine;

namespace ServerRates
{
    // A chat command's caller: where they stand, and a way to answer them alone.
    internal sealed class CommandContext
    {
        public readonly Vector3? Position;
        private readonly long _peer;

        public CommandContext(long peer, Vector3? position)
        {
            _peer = peer;
            Position = position;
        }

        public void Reply(string text)
        {
            ZRoutedRpc.instance.InvokeRoutedRPC(_peer, "ShowMessage", 1, text);
        }
    }
}

using System.Collections.Generic;
using BepInEx;
using BepInEx.Logging;
using UnityEngine;

namespace ServerRates
{
    // The BepInEx plug-in: binds the rows and hands the stations near the players to
    // StationBoost.
    [BepInPlugin("ServerRates", "ServerRates", "1.0.0")]
    public class Plugin : BaseUnityPlugin
    {
        internal static ManualLogSource Log;

        private const float PassPeriod = 1f;
        private const float PrunePeriod = 60f;
        private float _nextPass, _nextPrune;
        private readonly List<ZDO> _zdos = new List<ZDO>();
        private ZRoutedRpc _rpc;

        private void Awake()
        {
            Log = Logger;
            Rates.Bind(Config);
        }

        // Unity calls this every frame; the stations are looked at once a second.
        private void Update()
        {
            if (ZNet.instance == null || ZDOMan.instance == null) return;
            // The chat command is registered once on each new routed call instance.
            if (ZRoutedRpc.instance != null && ZRoutedRpc.instance != _rpc)
            {
                _rpc = ZRoutedRpc.instance;
                _rpc.Register<Vector3, int, UserInfo, string>("ChatMessage", OnChat);
            }
            float now = Time.time;
            if (now < _nextPass) return;
            _nextPass = now + PassPeriod;

            foreach (ZNetPeer peer in ZNet.instance.GetPeers())
            {
                _zdos.Clear();
                ZDOMan.instance.FindSectorObjects(ZoneSystem.GetZone(peer.GetRefPos()), ZNet.instance.GetSyncedSimulationDistance(), _zdos, null);
                foreach (ZDO zdo in _zdos)
                {
                    StationBoost.Observe(zdo, now);
                    StationBoost.Info(zdo, now);
                }
            }

            if (now < _nextPrune) return;
            _nextPrune = now + PrunePeriod;
            StationBoost.Prune();
        }

        // Every player's chat reaches the server too; "!station" and "!station repair" answer
        // the sender alone.
        private static void OnChat(long sender, Vector3 position, int type, UserInfo user, string text)
        {
            if (text == "!station" || text == "!station repair")
                StationBoost.Inspect(new CommandContext(sender, position), text == "!station repair");
        }
    }
}

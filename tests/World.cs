using System;
using System.Collections.Generic;
using System.IO;
using ServerRates;
using UnityEngine;
using Xunit;

// The stand-ins and StationBoost keep static state: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ServerRates.Tests
{
    // A small world of the stand-ins, with the plug-in loaded from a cfg file as BepInEx does
    // and one player (42) at the origin.
    internal sealed class World
    {
        public readonly DateTime Start = new DateTime(2026, 12, 13, 12, 0, 0, DateTimeKind.Utc);
        /// <summary>
        /// Field initialisers run before the constructor body, so these instances exist before the
        /// plug-in is added.
        /// </summary>
        public readonly ZNet Net = new ZNet();
        public readonly ZDOMan Zdos = new ZDOMan(1L);
        public readonly ZRoutedRpc Rpc = new ZRoutedRpc();
        /// <summary>
        /// Prefab hashes from AddPrefab, to be passed to Place.
        /// </summary>
        public readonly int Sapling, Fermenter, Smelter, Cooking;
        private readonly GameObject _manager = new GameObject("BepInEx_Manager");

        public World(string cfg)
        {
            ZNetScene scene = new ZNetScene();
            GameObject sapling = new GameObject("sapling");
            Plant plant = sapling.AddComponent<Plant>();
            plant.m_growTime = 4000f;
            plant.m_growTimeMax = 5000f;
            GameObject fermenter = new GameObject("fermenter");
            fermenter.AddComponent<Fermenter>().m_fermentationDuration = 2400f;
            GameObject smelter = new GameObject("smelter");
            Smelter s = smelter.AddComponent<Smelter>();
            s.m_maxFuel = 20;
            s.m_secPerProduct = 30f;
            GameObject cooking = new GameObject("piece_cookingstation");
            CookingStation c = cooking.AddComponent<CookingStation>();
            // Two slots and one conversion: only RawMeat can cook, and it takes 25 s.
            c.m_slots = new Vector3[2];
            c.m_conversion.Add(new CookingStation.ItemConversion { m_from = new GameObject("RawMeat").AddComponent<ItemDrop>(), m_cookTime = 25f });
            Sapling = scene.AddPrefab(sapling);
            Fermenter = scene.AddPrefab(fermenter);
            Smelter = scene.AddPrefab(smelter);
            Cooking = scene.AddPrefab(cooking);

            Net.Time = Start;
            // Player 42 stands at the origin, the default position.
            Net.Peers.Add(new ZNetPeer { m_uid = 42L });
            Directory.CreateDirectory(Path.Combine("BepInEx", "config"));
            // The file is rewritten for every World, so no rows carry over from an earlier test.
            // The rows in cfg are separated by newlines.
            File.WriteAllText(Path.Combine("BepInEx", "config", "ServerRates.cfg"), "[Stations]\n" + cfg);
            // This must follow the file write: the plug-in base reads the file when it is
            // constructed, and Awake then binds the rows.
            _manager.AddComponent<Plugin>();
        }

        /// <summary>
        /// Every station lies on the z axis, so z is its distance from player 42.
        /// </summary>
        public ZDO Place(int prefab, float z) { return Zdos.CreateNewZDO(new Vector3(0f, 0f, z), prefab); }

        // One frame at the given second of game time.
        public void Run(float second)
        {
            Time.time = second;
            Net.Time = Start.AddSeconds(second);
            // One Update. The plug-in looks at the stations only when Time.time has reached its
            // next pass.
            _manager.SendMessage("Update");
        }

        public List<string> Messages(long peer)
        {
            List<string> texts = new List<string>();
            foreach ((long Target, string Method, object[] Args) sent in Rpc.Sent)
                if (sent.Target == peer && sent.Method == "ShowMessage") texts.Add((string)sent.Args[1]);
            return texts;
        }
    }
}

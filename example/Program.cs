// The start: plays BepInEx's and the game's part with the stand-ins in stubs/, loads the
// plug-in and runs three minutes of game time, second by second.
using System;
using System.Globalization;
using ServerRates;
using UnityEngine;

internal static class Program
{
    /// <summary>
    /// Thirty seconds and two fuel per bar. SmelterSecond burns 2/30 fuel for each second of work,
    /// so one bar costs two fuel. The smelter prefab gets the same 30 s as m_secPerProduct.
    /// </summary>
    private const float SmelterSecPerProduct = 30f, SmelterFuelPerProduct = 2f;

    /// <summary>
    /// Builds the game's world and loads the plug-in, then steps through seconds 0 to 180. Each
    /// step moves both clocks, lets the game's stations work, runs one plug-in Update, sends the
    /// chat commands at 60 s and 90 s and prints every message sent since the last step.
    /// </summary>
    private static void Main()
    {
        // The game's side: a small world with four stations and one player among them.
        DateTime start = new DateTime(2026, 12, 13, 12, 0, 0, DateTimeKind.Utc);
        ZNet net = new ZNet { Time = start };
        ZDOMan zdoMan = new ZDOMan(1L);
        ZNetScene scene = new ZNetScene();
        ZRoutedRpc rpc = new ZRoutedRpc();

        GameObject saplingPrefab = new GameObject("sapling_carrot");
        Plant plant = saplingPrefab.AddComponent<Plant>();
        plant.m_growTime = 4000f;
        plant.m_growTimeMax = 5000f;
        GameObject fermenterPrefab = new GameObject("fermenter");
        fermenterPrefab.AddComponent<Fermenter>().m_fermentationDuration = 2400f;
        GameObject smelterPrefab = new GameObject("smelter");
        Smelter smelter = smelterPrefab.AddComponent<Smelter>();
        smelter.m_maxOre = 10;
        smelter.m_maxFuel = 20;
        smelter.m_secPerProduct = SmelterSecPerProduct;
        GameObject cookingPrefab = new GameObject("piece_cookingstation");
        CookingStation cooking = cookingPrefab.AddComponent<CookingStation>();
        // There are three slots, but only slot0 and slot1 get an item. CookingSecond skips slot2
        // because its item string is empty.
        cooking.m_slots = new Vector3[3];
        // CookingSecond matches a slot's item against the name of m_from's GameObject: RawMeat is
        // done after 25 s and NeckTail after 20 s.
        cooking.m_conversion.Add(new CookingStation.ItemConversion { m_from = new GameObject("RawMeat").AddComponent<ItemDrop>(), m_cookTime = 25f });
        cooking.m_conversion.Add(new CookingStation.ItemConversion { m_from = new GameObject("NeckTail").AddComponent<ItemDrop>(), m_cookTime = 20f });

        // AddPrefab gives the hash of the prefab's name, which the ZDO keeps as its prefab. All
        // four stations lie within 6 m of the origin, in zone (0, 0).
        ZDO sapling = zdoMan.CreateNewZDO(new Vector3(6f, 0f, 0f), scene.AddPrefab(saplingPrefab));
        sapling.Set(ZDOVars.s_plantTime, start.AddSeconds(-5).Ticks);
        sapling.Set(ZDOVars.s_seed, 12345);
        ZDO fermenter = zdoMan.CreateNewZDO(new Vector3(-2f, 0f, 0f), scene.AddPrefab(fermenterPrefab));
        fermenter.Set(ZDOVars.s_content, "MeadBaseTasty");
        fermenter.Set(ZDOVars.s_startTime, start.AddSeconds(-5).Ticks);
        ZDO furnace = zdoMan.CreateNewZDO(new Vector3(0f, 0f, 3f), scene.AddPrefab(smelterPrefab));
        furnace.Set(ZDOVars.s_fuel, 20f);
        furnace.Set(ZDOVars.s_queued, 8);
        ZDO stove = zdoMan.CreateNewZDO(new Vector3(0f, 0f, -2f), scene.AddPrefab(cookingPrefab));
        // slot0 keeps both a string (the item) and, once cooking starts, a float (the timer) under
        // the same key name; their types keep them apart.
        stove.Set("slot0", "RawMeat");
        stove.Set("slot1", "NeckTail");
        net.Peers.Add(new ZNetPeer { m_uid = 42L, m_refPos = new Vector3(0f, 0f, 0f) });

        // BepInEx's side: the plug-in reads BepInEx/config/ServerRates.cfg under this folder.
        GameObject manager = new GameObject("BepInEx_Manager");
        // AddComponent calls Awake, which binds the config rows before the first Update.
        manager.AddComponent<Plugin>();

        // shown counts the entries of rpc.Sent already printed, so each message is printed once.
        int smelted = 0, shown = 0;
        for (int second = 0; second <= 180; second++)
        {
            Time.time = second;
            net.Time = start.AddSeconds(second);
            // The game's work for a second comes before the plug-in's Update. Second 0 only lets
            // the plug-in take its first look.
            if (second > 0) { smelted += SmelterSecond(furnace); CookingSecond(stove, cooking); }
            // SendMessage finds Plugin.Update by reflection and calls it.
            manager.SendMessage("Update");
            string said = second == 60 ? "!station" : second == 90 ? "!station repair" : null;
            if (said != null)
            {
                Console.WriteLine("[" + second + "s] player 42 says " + said);
                // The four arguments after the method name reach OnChat in the order Register
                // casts them: position, type, user and text.
                rpc.Receive(42L, "ChatMessage", new Vector3(0f, 0f, 0f), 0, new UserInfo(), said);
            }
            // Args[1] is the text, since CommandContext.Reply sends 1 and then the text.
            for (; shown < rpc.Sent.Count; shown++)
                Console.WriteLine("[" + second + "s] to player " + rpc.Sent[shown].Target + ": " + rpc.Sent[shown].Args[1]);
        }

        Console.WriteLine();
        Console.WriteLine("After 180 s of game time:");
        Console.WriteLine("  sapling_carrot: planted " + Age(net, sapling.GetLong(ZDOVars.s_plantTime, 0L)) + " s ago (revision " + sapling.DataRevision + ")");
        Console.WriteLine("  fermenter: started " + Age(net, fermenter.GetLong(ZDOVars.s_startTime, 0L)) + " s ago (revision " + fermenter.DataRevision + ")");
        Console.WriteLine("  smelter: " + smelted + " bars, queued " + furnace.GetInt(ZDOVars.s_queued, 0) + ", fuel " + Fmt(furnace.GetFloat(ZDOVars.s_fuel, 0f)) + ", bake " + Fmt(furnace.GetFloat(ZDOVars.s_bakeTimer, 0f)) + " (revision " + furnace.DataRevision + ")");
        // Slot2 is left out because it never gets an item.
        for (int i = 0; i < 2; i++)
            Console.WriteLine("  cooking station slot" + i + ": " + stove.GetString("slot" + i, "") + " t=" + Fmt(stove.GetFloat("slot" + i, 0f)) + " status " + stove.GetInt("slotstatus" + i, 0));
    }

    // One second of a smelter: one second of work plus the stored work time, while ore and
    // fuel last. Returns the bars made.
    private static int SmelterSecond(ZDO zdo)
    {
        // Work time is this second plus whatever is stored in accTime, and each whole unit of it
        // bakes one second. With accTime at 2.5, work is 3.5: three seconds bake and 0.5 is stored
        // again.
        float work = 1f + zdo.GetFloat(ZDOVars.s_accTime, 0f);
        float bake = zdo.GetFloat(ZDOVars.s_bakeTimer, 0f), fuel = zdo.GetFloat(ZDOVars.s_fuel, 0f);
        int queued = zdo.GetInt(ZDOVars.s_queued, 0), bars = 0;
        // The loop also stops once queued is 0 or the fuel is gone.
        for (; work >= 1f && queued > 0 && fuel > 0f; work -= 1f)
        {
            bake += 1f;
            fuel -= SmelterFuelPerProduct / SmelterSecPerProduct;
            // Without stored work, 30 calls make one bar and burn 30 × 2/30 = 2 fuel. After each
            // bar the bake timer starts again at 0.
            if (bake >= SmelterSecPerProduct) { bake = 0f; queued--; bars++; }
        }
        // Leftover work is kept only while the smelter can still run. An empty or unfuelled
        // smelter stores 0.
        zdo.Set(ZDOVars.s_accTime, queued > 0 && fuel > 0f ? work : 0f);
        zdo.Set(ZDOVars.s_bakeTimer, bake);
        zdo.Set(ZDOVars.s_fuel, fuel);
        zdo.Set(ZDOVars.s_queued, queued);
        return bars;
    }

    // One second of a cooking station: each cooking slot's timer rises by one; at its cook time
    // the item is done (status 1).
    private static void CookingSecond(ZDO zdo, CookingStation station)
    {
        for (int i = 0; i < station.m_slots.Length; i++)
        {
            string item = zdo.GetString("slot" + i, "");
            // An empty slot, or one whose status is already set, is left alone, so a finished
            // item's timer stops.
            if (item.Length == 0 || zdo.GetInt("slotstatus" + i, 0) != 0) continue;
            float cooked = zdo.GetFloat("slot" + i, 0f) + 1f;
            zdo.Set("slot" + i, cooked);
            foreach (CookingStation.ItemConversion c in station.m_conversion)
                if (c.m_from.name == item && cooked >= c.m_cookTime) zdo.Set("slotstatus" + i, 1);
        }
    }

    /// <summary>
    /// At most two decimals, with a dot in every culture: 12.5 stays 12.5, and 2/3 prints 0.67.
    /// </summary>
    private static string Fmt(float value) { return value.ToString("0.##", CultureInfo.InvariantCulture); }

    /// <summary>
    /// Age in seconds of a tick stamp, measured against the game clock. A plant time 5 s before the
    /// start reads 185 after 180 s if nothing moved it.
    /// </summary>
    private static string Age(ZNet net, long ticks) { return Fmt((float)new TimeSpan(net.GetTime().Ticks - ticks).TotalSeconds); }
}

/*
 * Each test builds a fresh World from a few [Stations] rows and places stations on the z axis at
 * chosen distances from player 42 at the origin. It runs the plug-in for one or more frames at
 * chosen seconds, then checks the values on the ZDOs and the messages sent to each player. Several
 * tests run a first frame at 0 s and change a value before a later frame, so the assertions see
 * what a pass does with the time between frames.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace ServerRates.Tests
{
    public class StationTests
    {
        /// <summary>
        /// Two saplings with Plants = 2. The one planted 10 s ago is expected to have its plant
        /// time moved back by half its grow time; the one planted an hour ago is expected to stay.
        /// </summary>
        [Fact]
        public void FreshPlantStartMovesBackOnceByItsSeededGrowTime()
        {
            World world = new World("Plants = 2");
            ZDO fresh = world.Place(world.Sapling, 2f);
            long planted = world.Start.AddSeconds(-10).Ticks;
            fresh.Set(ZDOVars.s_plantTime, planted);
            fresh.Set(ZDOVars.s_seed, 7);
            ZDO old = world.Place(world.Sapling, -2f);
            long oldPlanted = world.Start.AddHours(-1).Ticks;
            old.Set(ZDOVars.s_plantTime, oldPlanted);

            world.Run(0f);
            world.Run(1f);

            UnityEngine.Random.InitState(7);
            double grow = Mathf.Lerp(4000f, 5000f, UnityEngine.Random.value);
            Assert.Equal(planted - (long)(grow * 0.5 * 10000000.0), fresh.GetLong(ZDOVars.s_plantTime, 0L));
            Assert.Equal(oldPlanted, old.GetLong(ZDOVars.s_plantTime, 0L));
        }

        [Fact]
        public void FermenterBelowOneFinishesLater()
        {
            // Fermenter = 0.5 makes 2400 s take 4800 s, so the start time is expected to move
            // forward by 2400 s, once.
            World world = new World("Fermenter = 0.5");
            ZDO fermenter = world.Place(world.Fermenter, 2f);
            long started = world.Start.AddSeconds(-10).Ticks;
            fermenter.Set(ZDOVars.s_startTime, started);

            // A pass before the scene exists leaves the fermenter for a later one.
            ZNetScene scene = ZNetScene.instance;
            ZNetScene.instance = null;
            world.Run(0f);
            // The instance is put back for the second frame, which is expected to make the shift.
            ZNetScene.instance = scene;
            world.Run(1f);

            Assert.Equal(started + 2400L * 10000000L, fermenter.GetLong(ZDOVars.s_startTime, 0L));
        }

        [Fact]
        public void WorkingSmelterGainsWorkTimeAndIdleOneNone()
        {
            // The working smelter has fuel and 2 queued items; the idle one has fuel only.
            World world = new World("Smelter = 3");
            ZDO working = world.Place(world.Smelter, 2f);
            working.Set(ZDOVars.s_fuel, 10f);
            working.Set(ZDOVars.s_queued, 2);
            ZDO idle = world.Place(world.Smelter, -2f);
            idle.Set(ZDOVars.s_fuel, 10f);

            world.Run(0f);
            working.Set(ZDOVars.s_bakeTimer, 5f);
            world.Run(5f);

            // The 10 s of stored work is the 5 s between frames times the extra 2 that rate 3 adds
            // over normal speed. The idle smelter gets none.
            Assert.Equal(10f, working.GetFloat(ZDOVars.s_accTime, 0f));
            Assert.Equal(0f, idle.GetFloat(ZDOVars.s_accTime, 0f));
        }

        [Fact]
        public void CookingSlotAdvancesButNeverPastItsCookTime()
        {
            // Both slots hold RawMeat, whose cook time is 25 s.
            World world = new World("Cooking = 5");
            ZDO station = world.Place(world.Cooking, 2f);
            station.Set("slot0", "RawMeat");
            station.Set("slot0", 20f);
            station.Set("slot1", "RawMeat");
            station.Set("slot1", 5f);

            world.Run(0f);
            station.Set("slot0", 22f);
            station.Set("slot1", 7f);
            world.Run(2f);

            // Slot1 goes from 7 to 7 + 2 s × (5 − 1) = 15. Slot0 would reach 22 + 8 = 30 but is
            // expected to stop at 25.
            Assert.Equal(25f, station.GetFloat("slot0", 0f));
            Assert.Equal(15f, station.GetFloat("slot1", 0f));
        }

        [Fact]
        public void NearPlayerIsToldTimePerItemOncePerCooldown()
        {
            // Player 42 is 2 m from the smelter and player 43 is 3.5 m; only 42 is expected to
            // hear.
            World world = new World("Smelter = 2\nStationInfo = true");
            world.Place(world.Smelter, 2f);
            world.Net.Peers.Add(new ZNetPeer { m_uid = 43L, m_refPos = new Vector3(0f, 0f, 5.5f) });

            world.Run(0f);
            world.Run(10f);
            world.Run(31f);

            // Three frames, at 0, 10 and 31 s, are expected to yield two identical lines. 15 s is
            // the vanilla 30 s divided by rate 2.
            Assert.Equal(new List<string> { "Smelter: 15s (vanilla 30s, x2) per item", "Smelter: 15s (vanilla 30s, x2) per item" }, world.Messages(42L));
            Assert.Empty(world.Messages(43L));
        }

        [Fact]
        public void RatesOfOneChangeNothing()
        {
            // Rates of 1 are expected to leave the plant time, the work store and both revisions
            // untouched.
            World world = new World("Plants = 1\nSmelter = 1");
            ZDO plant = world.Place(world.Sapling, 2f);
            long planted = world.Start.AddSeconds(-10).Ticks;
            plant.Set(ZDOVars.s_plantTime, planted);
            ZDO smelter = world.Place(world.Smelter, -2f);
            smelter.Set(ZDOVars.s_fuel, 10f);
            smelter.Set(ZDOVars.s_queued, 2);

            world.Run(0f);
            smelter.Set(ZDOVars.s_bakeTimer, 5f);
            world.Run(5f);

            Assert.Equal(planted, plant.GetLong(ZDOVars.s_plantTime, 0L));
            Assert.Equal(0f, smelter.GetFloat(ZDOVars.s_accTime, 0f));
            Assert.Equal(0u, plant.DataRevision + smelter.DataRevision);
        }

        [Fact]
        public void StationCommandRepliesSmelterValuesAndRepairEmptiesItsWorkTime()
        {
            World world = new World("Smelter = 2");
            ZDO smelter = world.Place(world.Smelter, 2f);
            // Owner 1 equals the session id the World's ZDOMan was made with, and the reply is
            // expected to call that owner server.
            smelter.Owner = 1L;
            smelter.Set(ZDOVars.s_fuel, 5f);
            smelter.Set(ZDOVars.s_queued, 3);
            smelter.Set(ZDOVars.s_bakeTimer, 12.5f);
            smelter.Set(ZDOVars.s_accTime, 7f);
            world.Run(0f);

            world.Rpc.Receive(42L, "ChatMessage", new Vector3(0f, 0f, 0f), 0, new UserInfo(), "!station");
            Assert.Equal(new List<string> { "smelter 2m owner=server rev=0 fuel=5 queued=3 bake=12.5 acc=7", "  time per item: 15s (vanilla 30s, x2)" }, world.Messages(42L));
            // The plain command only reports, so the stored work time keeps its 7.
            Assert.Equal(7f, smelter.GetFloat(ZDOVars.s_accTime, 0f));

            world.Rpc.Receive(42L, "ChatMessage", new Vector3(0f, 0f, 0f), 0, new UserInfo(), "!station repair");
            // The repair reply starts at index 2, so index 4 is its third line.
            Assert.Equal("  -> work time store set to 0", world.Messages(42L)[4]);
            Assert.Equal(0f, smelter.GetFloat(ZDOVars.s_accTime, 0f));
        }

        [Fact]
        public void StationCommandWithNoStationNearAndOtherChatText()
        {
            World world = new World("");
            // The smelter stands 9 m from player 42, past the 8 m the reply names.
            world.Place(world.Smelter, 9f);
            world.Run(0f);

            // Only the two exact command texts are handled, so hello gets no answer.
            world.Rpc.Receive(42L, "ChatMessage", new Vector3(0f, 0f, 0f), 0, new UserInfo(), "hello");
            world.Rpc.Receive(42L, "ChatMessage", new Vector3(0f, 0f, 0f), 0, new UserInfo(), "!station");

            Assert.Equal(new List<string> { "No station within 8 m of you." }, world.Messages(42L));
        }
    }
}

/*
 * Speeds up or slows down growing, fermenting, smelting and cooking by editing the station's ZDO,
 * and reports station timings. Observe takes one ZDO and the current time, sorts its prefab into
 * one of four kinds (cached per prefab hash) and hands it to the matching booster. Plants and
 * fermenters get a start tick moved once; smelters get extra work time added; cooking slots get
 * their progress advanced. Every edit goes through Publish, and per-object state lives in static
 * collections that Prune trims and that need ZDOMan.instance to exist. Info messages nearby
 * players, and Inspect answers a chat command and can reset a smelter's stored work time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ServerRates
{
    // Speeds up growing, fermenting, smelting and cooking.
    // Growing and fermenting live in lifetime ticks, so shifting the stored
    // start time is enough. Furnaces and cooking stations keep a work timer
    // and change it only when something was actually done.
    internal static class StationBoost
    {
        private enum Kind { Plant, Fermenter, Smelter, Cooking }

        public static void Observe(ZDO zdo, float now)
        {
            int hash = zdo.GetPrefab();
            // Prefabs already known not to be stations leave before the rate checks and the
            // lookup.
            if (NotAStation.Contains(hash)) return;

            // With all four rates at 1 no booster would change anything, so the prefab lookup is
            // skipped too.
            if (Mathf.Approximately(Rates.Plants.Value, 1f) && Mathf.Approximately(Rates.Fermenter.Value, 1f) && Mathf.Approximately(Rates.Smelter.Value, 1f) && Mathf.Approximately(Rates.Cooking.Value, 1f)) return;

            StationInfo info = GetInfo(hash);
            if (info == null) return;

            // Plants and fermenters accept rates below 1 (clamped to 0.01) to slow down; smelters
            // and cooking stations act only above 1.001.
            switch (info.Kind)
            {
                case Kind.Plant: BoostPlant(zdo, info, Rates.Plants.Value); break;
                case Kind.Fermenter: BoostFermenter(zdo, info, Rates.Fermenter.Value); break;
                case Kind.Smelter: BoostSmelter(zdo, info, Rates.Smelter.Value, now); break;
                case Kind.Cooking: BoostCooking(zdo, info, Rates.Cooking.Value, now); break;
            }
        }

        private static StationInfo GetInfo(int hash)
        {
            StationInfo known;
            // Known answers first, then the negative cache, so component lookups happen once per
            // prefab hash.
            if (Known.TryGetValue(hash, out known)) return known;
            if (NotAStation.Contains(hash)) return null;

            // Lookups made before the scene exists resolve to null and are not cached, so they
            // are tried again.
            GameObject prefab = ZNetScene.instance != null ? ZNetScene.instance.GetPrefab(hash) : null;
            if (prefab != null)
            {
                Plant plant = prefab.GetComponent<Plant>();
                // The chain below tries Plant, Fermenter, Smelter, then CookingStation, so a
                // prefab with several of these components takes the first one found.
                Fermenter ferm = plant == null ? prefab.GetComponent<Fermenter>() : null;
                Smelter smelter = prefab.GetComponent<Smelter>();
                CookingStation cooking = prefab.GetComponent<CookingStation>();

                if (plant != null)
                    known = new StationInfo { Kind = Kind.Plant, Min = plant.m_growTime, Max = plant.m_growTimeMax };
                else if (ferm != null)
                    known = new StationInfo { Kind = Kind.Fermenter, Duration = ferm.m_fermentationDuration };
                else if (smelter != null)
                    known = new StationInfo { Kind = Kind.Smelter, MaxFuel = smelter.m_maxFuel, MaxOre = smelter.m_maxOre, SecPerProduct = smelter.m_secPerProduct };
                else if (cooking != null && cooking.m_slots != null)
                {
                    // BoostCooking looks items up by the string stored in each slot, so only slot
                    // contents equal to an m_from name get a cook time.
                    known = new StationInfo { Kind = Kind.Cooking, Slots = cooking.m_slots.Length, CookTime = new Dictionary<string, float>() };
                    foreach (CookingStation.ItemConversion c in cooking.m_conversion)
                        if (c != null && c.m_from != null) known.CookTime[c.m_from.name] = c.m_cookTime;
                }
                // Name feeds the log lines, Pretty and Inspect.
                if (known != null) known.Name = prefab.name;
            }

            // A prefab that exists but has none of the four components also lands here and is
            // cached as not a station.
            if (known == null) { if (ZNetScene.instance != null) NotAStation.Add(hash); return null; }
            Known[hash] = known;
            return known;
        }

        /// <summary>
        /// Per-prefab timing data; only the fields for its Kind are filled and the rest stay zero
        /// or null, e.g. CookTime is set only for cooking stations.
        /// </summary>
        private sealed class StationInfo
        {
            public Kind Kind;
            public string Name;
            public float Min, Max, Duration, SecPerProduct;
            public int MaxFuel, MaxOre, Slots;
            public Dictionary<string, float> CookTime;
        }

        // ---------------- plants and fermentation ------------------------------

        // Brand-new pieces only.
        private const double FreshSeconds = 120.0;

        // Only start times from the last two minutes are shifted; older ones
        // keep the game's timing.
        private static bool IsFresh(long ticks)
        {
            if (ZNet.instance == null) return false;
            // Age in seconds from the game clock's ticks; e.g. a start 30 s ago gives 30 and
            // counts as fresh, while a start in the future gives a negative age and does not.
            double age = new TimeSpan(ZNet.instance.GetTime().Ticks - ticks).TotalSeconds;
            return age >= 0.0 && age < FreshSeconds;
        }

        private static void BoostPlant(ZDO zdo, StationInfo info, float mult)
        {
            // Clamping to 0.01 keeps 1/mult in ShiftStart finite for a rate of 0 or below.
            mult = Mathf.Max(0.01f, mult);
            // Each plant is handled at most once, tracked by its ZDO id in DonePlants.
            if (Mathf.Approximately(mult, 1f) || DonePlants.Contains(zdo.m_uid)) return;

            long planted = zdo.GetLong(ZDOVars.s_plantTime, 0L);
            // A zero plant time means none is stored yet; the plant is not marked done, so a later
            // call tries again.
            if (planted == 0L) return;
            // Older plants are marked done without a change so they are not checked again.
            if (!IsFresh(planted)) { DonePlants.Add(zdo.m_uid); return; }

            // Seeding Unity's shared random generator with the plant's stored seed gives the same
            // roll for the same ZDO; the previous state is restored so other code drawing random
            // numbers continues its own sequence.
            UnityEngine.Random.State oldState = UnityEngine.Random.state;
            UnityEngine.Random.InitState(zdo.GetInt(ZDOVars.s_seed, 0));
            float roll = UnityEngine.Random.value;
            UnityEngine.Random.state = oldState;

            // Grow time between the prefab's bounds; e.g. Min 3000, Max 5000, roll 0.25 gives 3500
            // s.
            double time = Mathf.Lerp(info.Min, info.Max, roll);
            ShiftStart(zdo, ZDOVars.s_plantTime, planted, time, mult, info.Name);
            DonePlants.Add(zdo.m_uid);
        }

        private static void BoostFermenter(ZDO zdo, StationInfo info, float mult)
        {
            mult = Mathf.Max(0.01f, mult);
            if (Mathf.Approximately(mult, 1f)) return;

            // A zero start time means no batch is stored.
            long started = zdo.GetLong(ZDOVars.s_startTime, 0L);
            if (started == 0L) return;
            long last;
            // LastStart holds the start tick last seen or written; a new batch stores a different
            // start time and so gets shifted once.
            if (LastStart.TryGetValue(zdo.m_uid, out last) && last == started) return; // already fixed for this batch
            if (!IsFresh(started)) { LastStart[zdo.m_uid] = started; return; }

            // Storing the shifted value, not the original, is what lets the next call match last
            // == started and skip.
            LastStart[zdo.m_uid] = ShiftStart(zdo, ZDOVars.s_startTime, started, info.Duration, mult, info.Name);
        }

        // Move the start earlier (>1) or later (<1) so growth and fermentation
        // finish at the chosen speed.
        private static long ShiftStart(ZDO zdo, int key, long startTicks, double duration, float mult, string name)
        {
            // Example: duration 3600 s, mult 2 gives 1800 s, so the start moves 1800 s earlier and
            // only 1800 s remain; mult 0.5 gives -3600 s, moving the start 3600 s later for 7200 s
            // in total.
            double shiftSeconds = duration * (1.0 - 1.0 / mult);
            // Converts seconds to 100 ns ticks; the cast truncates any fraction of a tick.
            long shift = (long)(shiftSeconds * TimeSpan.TicksPerSecond);
            long changed = startTicks - shift;

            zdo.Set(key, changed);
            Publish(zdo);
            Log(name + " x" + Rate.Fmt(mult) + ": needs " + Rate.Fmt((float)(duration / mult)) + "s instead of " + Rate.Fmt((float)duration) + "s");
            return changed;
        }

        // ---------------- smelter and cooking station ----------------------------

        private static void BoostSmelter(ZDO zdo, StationInfo info, float mult, float now)
        {
            // Only speedups are applied; a rate at or just above 1 leaves the smelter alone.
            if (mult <= 1.001f) return;
            Track t;
            if (!Tracks.TryGetValue(zdo.m_uid, out t))
            {
                // On first sight only a baseline is recorded; boosting starts at the first check
                // at least SmelterPeriod later.
                Tracks[zdo.m_uid] = new Track
                {
                    NextCheck = now + SmelterPeriod,
                    LastTime = now,
                    LastBake = zdo.GetFloat(ZDOVars.s_bakeTimer, 0f),
                    LastFuel = zdo.GetFloat(ZDOVars.s_fuel, 0f)
                };
                return;
            }
            if (now < t.NextCheck) return;

            // Capped at MaxElapsed, so a check after a 60 s gap credits only 15 s.
            float elapsed = Mathf.Min(now - t.LastTime, MaxElapsed);
            t.NextCheck = now + SmelterPeriod;
            t.LastTime = now;

            float bake = zdo.GetFloat(ZDOVars.s_bakeTimer, 0f);
            float fuel = zdo.GetFloat(ZDOVars.s_fuel, 0f);
            int queued = zdo.GetInt(ZDOVars.s_queued, 0);
            // Counts as working only with something queued, with fuel unless the smelter holds
            // none (MaxFuel 0), and with the bake timer moved or fuel dropped since the last
            // check.
            bool working = queued > 0 && (info.MaxFuel == 0 || fuel > 0f)
                           && (Mathf.Abs(bake - t.LastBake) > 0.001f || fuel < t.LastFuel - 0.0001f);
            // Baselines update even when idle, so the next check compares against this reading.
            t.LastBake = bake;
            t.LastFuel = fuel;
            if (!working) return;

            // Example: mult 3 and 5 s elapsed add 10 s to the stored work time, which is capped at
            // 3000 s.
            float acc = zdo.GetFloat(ZDOVars.s_accTime, 0f) + (mult - 1f) * elapsed;
            zdo.Set(ZDOVars.s_accTime, Mathf.Min(acc, 3000f));
            Publish(zdo);
            Log(info.Name + " x" + Rate.Fmt(mult) + ": +" + Rate.Fmt((mult - 1f) * elapsed) + "s of work");
        }

        private static void BoostCooking(ZDO zdo, StationInfo info, float mult, float now)
        {
            // Same speedup-only rule as smelters.
            if (mult <= 1.001f) return;
            Track t;
            if (!Tracks.TryGetValue(zdo.m_uid, out t))
            {
                // Records each slot's current progress as a baseline and returns without boosting.
                t = new Track { NextCheck = now + CookingPeriod, LastTime = now, LastCooked = new float[info.Slots] };
                for (int i = 0; i < info.Slots; i++) t.LastCooked[i] = zdo.GetFloat("slot" + i, 0f);
                Tracks[zdo.m_uid] = t;
                return;
            }
            // A Track without per-slot data is never advanced.
            if (now < t.NextCheck || t.LastCooked == null) return;

            float elapsed = Mathf.Min(now - t.LastTime, MaxElapsed);
            t.NextCheck = now + CookingPeriod;
            t.LastTime = now;

            bool changed = false;
            for (int i = 0; i < info.Slots; i++)
            {
                string item = zdo.GetString("slot" + i, "");
                int status = zdo.GetInt("slotstatus" + i, 0);
                float cooked = zdo.GetFloat("slot" + i, 0f);
                float was = t.LastCooked[i];
                t.LastCooked[i] = cooked;
                // Skips empty slots, slots with a nonzero status, and slots whose progress did not
                // rise since the last check.
                if (string.IsNullOrEmpty(item) || status != 0 || cooked <= was + 0.001f) continue;
                // Items without a known positive cook time, or already at or past it, are left
                // alone.
                if (!info.CookTime.TryGetValue(item, out float target) || target <= 0f || cooked >= target) continue;

                // Example: progress 10, target 25, mult 2, 2 s elapsed gives 12; the result never
                // exceeds the target.
                float boosted = Mathf.Min(cooked + (mult - 1f) * elapsed, target);
                zdo.Set("slot" + i, boosted);
                // Storing the boosted value as baseline means the next check counts only progress
                // made after this write.
                t.LastCooked[i] = boosted;
                changed = true;
            }
            if (changed) { Publish(zdo); Log(info.Name + " x" + Rate.Fmt(mult) + ": cooking advanced"); }
        }

        // Make remote clients take the change.
        private const uint RevisionJump = 64;
        /// <summary>
        /// Every write to a station ZDO, including the repair in Inspect, is followed by this call.
        /// </summary>
        private static void Publish(ZDO zdo) { zdo.DataRevision = zdo.DataRevision + RevisionJump; }

        // Caps the time credited per check, e.g. after a long pause.
        private const float MaxElapsed = 15f;
        /// <summary>
        /// Each smelter is checked at most every 5 s and each cooking station every 2 s.
        /// </summary>
        private const float SmelterPeriod = 5f;
        private const float CookingPeriod = 2f;

        private static int _logged;
        private static void Log(string text)
        {
            // Only the first 12 messages are written for the whole process.
            if (_logged++ < 12) Plugin.Log.LogInfo("ServerRates stations: " + text);
        }

        // ---------------- station times near the player ------------------------

        const float InfoRange = 3f;
        const float InfoCooldown = 30f;
        /// <summary>
        /// Keyed by "peer id:station id"; the value is the time from which that peer may be told
        /// again.
        /// </summary>
        static readonly Dictionary<string, float> InfoShown = new Dictionary<string, float>();

        // Tells players standing next to a station how long one item takes,
        // at most once per cooldown. The display is opt-in.
        public static void Info(ZDO zdo, float now)
        {
            if (!Rates.StationInfo.Flag) return;
            int hash = zdo.GetPrefab();
            if (NotAStation.Contains(hash)) return;
            StationInfo info = GetInfo(hash);
            // Plants have no per-item time, so they get no message.
            if (info == null || info.Kind == Kind.Plant) return;

            List<ZNetPeer> peers = ZNet.instance.GetPeers();
            Vector3 pos = zdo.GetPosition();
            for (int i = 0; peers != null && i < peers.Count; i++)
            {
                ZNetPeer peer = peers[i];
                if (peer == null || !peer.IsReady()) continue;
                // Squared distances avoid a square root; this keeps peers within 3 m.
                if ((peer.GetRefPos() - pos).sqrMagnitude > InfoRange * InfoRange) continue;

                string key = peer.m_uid.ToString() + ":" + zdo.m_uid.ToString();
                float last;
                // The stored value is an expiry, now plus InfoCooldown, so a peer hears about the
                // same station at most once per 30 s.
                if (InfoShown.TryGetValue(key, out last) && now < last) continue;
                InfoShown[key] = now + InfoCooldown;

                string text = InfoText(info);
                // No message is sent when InfoText has nothing to say.
                if (text != null && ZRoutedRpc.instance != null)
                    ZRoutedRpc.instance.InvokeRoutedRPC(peer.m_uid, "ShowMessage", 1, text);
            }
        }

        // ---------------- info text and the inspection command -----------------

        // Time taken for one item, as shown to nearby players.
        private static string InfoText(StationInfo info)
        {
            string name = Pretty(info.Name);
            switch (info.Kind)
            {
                case Kind.Smelter:
                    return name + ": " + PerItem(info.SecPerProduct, Rates.Smelter.Value) + " per item";
                case Kind.Fermenter:
                    return name + ": " + PerItem(info.Duration, Rates.Fermenter.Value, true) + " per batch";
                case Kind.Cooking:
                {
                    float fast = float.MaxValue, slow = 0f;
                    // Fastest and slowest cook time over all known items.
                    foreach (float t in info.CookTime.Values) { fast = Mathf.Min(fast, t); slow = Mathf.Max(slow, t); }
                    // With no positive cook time there is nothing to show.
                    if (slow <= 0f) return null;
                    // Cooking is never slowed, so rates below 1 are shown as 1; e.g. 20 s and 40 s
                    // at x2 read as 10 s to 20 s with an "(x2)" suffix.
                    float mult = Mathf.Max(1f, Rates.Cooking.Value);
                    string span = Mathf.Approximately(fast, slow)
                        ? Rate.Fmt(fast / mult) + "s"
                        : Rate.Fmt(fast / mult) + "s - " + Rate.Fmt(slow / mult) + "s";
                    return name + ": " + span + " per item" + (mult > 1.001f ? " (x" + Rate.Fmt(mult) + ")" : "");
                }
                default: return null;
            }
        }

        private static string Pretty(string prefabName)
        {
            // Drops "piece_", turns underscores into spaces and splits a few joined names; e.g.
            // "piece_cookingstation" becomes "cooking station".
            string[] words = (prefabName ?? "").Replace("piece_", "").Replace('_', ' ').Trim()
                .Replace("blastfurnace", "blast furnace").Replace("cookingstation", "cooking station")
                .Replace("eitrrefinery", "eitr refinery").Replace("spinningwheel", "spinning wheel")
                .Replace("charcoalkiln", "charcoal kiln").Split(' ');
            for (int i = 0; i < words.Length; i++)
                if (words[i].Length > 0) words[i] = char.ToUpperInvariant(words[i][0]) + words[i].Substring(1);
            return string.Join(" ", words);
        }
        public static void Inspect(CommandContext ctx, bool repair)
        {
            // Needs the caller's position and a running game; otherwise only a hint is sent back.
            if (!ctx.Position.HasValue || ZDOMan.instance == null || ZNet.instance == null)
            {
                ctx.Reply("Stand next to the station and use this in the game chat.");
                return;
            }
            Vector3 pos = ctx.Position.Value;
            List<ZDO> all = new List<ZDO>(), sectorObjects = new List<ZDO>();
            // Gathers the objects from the zones around the caller within the synced simulation
            // distance, then keeps stations within 8 m.
            ZDOMan.instance.FindSectorObjects(ZoneSystem.GetZone(pos), ZNet.instance.GetSyncedSimulationDistance(), all, sectorObjects);

            List<KeyValuePair<float, ZDO>> near = new List<KeyValuePair<float, ZDO>>();
            foreach (ZDO z in all)
            {
                float d = Vector3.Distance(z.GetPosition(), pos);
                if (d <= 8f && GetInfo(z.GetPrefab()) != null) near.Add(new KeyValuePair<float, ZDO>(d, z));
            }
            // Nearest first; at most the three closest are reported below.
            near.Sort((a, b) => a.Key.CompareTo(b.Key));
            if (near.Count == 0) { ctx.Reply("No station within 8 m of you."); return; }

            long me = ZDOMan.GetSessionID();
            for (int n = 0; n < near.Count && n < 3; n++)
            {
                ZDO z = near[n].Value;
                StationInfo info = GetInfo(z.GetPrefab());
                long owner = z.GetOwner();
                // Owner 0 means no owner; an owner equal to this process's session id is reported
                // as server, any other as player.
                string who = owner == 0 ? "none" : owner == me ? "server" : "player";
                string head = info.Name + " " + Rate.Fmt(near[n].Key) + "m owner=" + who + " rev=" + z.DataRevision;

                switch (info.Kind)
                {
                    case Kind.Smelter:
                    {
                        float acc = z.GetFloat(ZDOVars.s_accTime, 0f);
                        ctx.Reply(head + " fuel=" + Rate.Fmt(z.GetFloat(ZDOVars.s_fuel, 0f)) + " queued=" + z.GetInt(ZDOVars.s_queued, 0) + " bake=" + Rate.Fmt(z.GetFloat(ZDOVars.s_bakeTimer, 0f)) + " acc=" + Rate.Fmt(acc));
                        ctx.Reply("  time per item: " + PerItem(info.SecPerProduct, Rates.Smelter.Value));
                        // Repair clears the smelter's stored work time, including any time added
                        // by BoostSmelter.
                        if (repair) { z.Set(ZDOVars.s_accTime, 0f); Publish(z); ctx.Reply("  -> work time store set to 0"); }
                        break;
                    }
                    case Kind.Fermenter:
                        ctx.Reply(head + " content='" + z.GetString(ZDOVars.s_content, "") + "' started " + AgeText(z.GetLong(ZDOVars.s_startTime, 0L)) + " ago");
                        ctx.Reply("  time per batch: " + PerItem(info.Duration, Rates.Fermenter.Value, true));
                        break;
                    case Kind.Cooking:
                    {
                        List<string> slots = new List<string>();
                        for (int i = 0; i < info.Slots; i++)
                        {
                            string it = z.GetString("slot" + i, "");
                            if (it.Length > 0) slots.Add(i + ":" + it + " t=" + Rate.Fmt(z.GetFloat("slot" + i, 0f)) + " st=" + z.GetInt("slotstatus" + i, 0));
                        }
                        ctx.Reply(head + " slots: " + (slots.Count == 0 ? "empty" : string.Join(", ", slots.ToArray())));
                        List<string> times = new List<string>();
                        foreach (KeyValuePair<string, float> c in info.CookTime) times.Add(c.Key + " " + PerItem(c.Value, Rates.Cooking.Value));
                        ctx.Reply("  time per item: " + string.Join(" | ", times.ToArray()));
                        break;
                    }
                    // Only plants reach the default case, since GetInfo returns just the four
                    // kinds.
                    default:
                        ctx.Reply(head + " planted " + AgeText(z.GetLong(ZDOVars.s_plantTime, 0L)) + " ago");
                        ctx.Reply("  grow time: " + PerItem(info.Min, Rates.Plants.Value, true) + (Mathf.Approximately(info.Min, info.Max) ? "" : " to " + PerItem(info.Max, Rates.Plants.Value, true)));
                        break;
                }
            }
        }

        static string PerItem(float vanillaSeconds, float mult, bool canSlowDown = false)
        {
            // canSlowDown mirrors the boosters: plants and fermenters accept rates below 1,
            // smelters and cooking treat them as 1; e.g. 30 s at x2 reads as 15 s with the vanilla
            // 30 s.
            if (!canSlowDown) mult = Mathf.Max(1f, mult);
            mult = Mathf.Max(0.01f, mult);
            return Mathf.Approximately(mult, 1f) ? Rate.Fmt(vanillaSeconds) + "s" : Rate.Fmt(vanillaSeconds / mult) + "s (vanilla " + Rate.Fmt(vanillaSeconds) + "s, x" + Rate.Fmt(mult) + ")";
        }
        private static string AgeText(long ticks)
        {
            // A zero tick means the value was never set.
            if (ticks == 0 || ZNet.instance == null) return "-";
            return Rate.Fmt((float)new TimeSpan(ZNet.instance.GetTime().Ticks - ticks).TotalSeconds) + "s";
        }

        public static void Prune()
        {
            // DonePlants and LastStart are emptied wholesale once they pass 2000 entries, not per
            // entry.
            if (DonePlants.Count > 2000) DonePlants.Clear();
            if (LastStart.Count > 2000) LastStart.Clear();
            if (InfoShown.Count > 200)
            {
                // Entries whose expiry lies more than twice the cooldown before Time.time are
                // dropped.
                float cutoff = Time.time - InfoCooldown * 2f;
                List<string> stale = new List<string>();
                foreach (KeyValuePair<string, float> p in InfoShown)
                    if (p.Value < cutoff) stale.Add(p.Key);
                foreach (string k in stale) InfoShown.Remove(k);
            }
            Scratch.Clear();
            // Keys are gathered into Scratch first because a dictionary cannot be changed while
            // its keys are being enumerated; tracks for ZDOs that no longer exist are removed.
            foreach (ZDOID z in Tracks.Keys) if (ZDOMan.instance.GetZDO(z) == null) Scratch.Add(z);
            for (int i = 0; i < Scratch.Count; i++) Tracks.Remove(Scratch[i]);
        }

        /// <summary>
        /// Prefab hash to station data; NotAStation is the matching negative cache.
        /// </summary>
        private static readonly Dictionary<int, StationInfo> Known = new Dictionary<int, StationInfo>();
        private static readonly HashSet<int> NotAStation = new HashSet<int>();
        /// <summary>
        /// ZDO ids of plants already shifted or judged too old.
        /// </summary>
        private static readonly HashSet<ZDOID> DonePlants = new HashSet<ZDOID>();
        private static readonly Dictionary<ZDOID, long> LastStart = new Dictionary<ZDOID, long>();

        /// <summary>
        /// Per-object check state: smelters use the bake and fuel readings, cooking stations use
        /// LastCooked.
        /// </summary>
        private sealed class Track
        {
            public float NextCheck, LastTime, LastBake, LastFuel;
            public float[] LastCooked;
        }
        private static readonly Dictionary<ZDOID, Track> Tracks = new Dictionary<ZDOID, Track>();
        private static readonly List<ZDOID> Scratch = new List<ZDOID>();
    }
}

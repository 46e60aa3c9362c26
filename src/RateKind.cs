using System.Collections.Concurrent;
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using UnityEngine;

namespace ServerRates
{
    // What kind of value an admin row is.
    internal enum RateKind { Percent, Multiplier, Number, Toggle, Switch, Choice }
}

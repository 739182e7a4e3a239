// Stand-in for R2API: the network compatibility mark, plain, for this mod's code to run.
using System;

namespace R2API.Utils;

public enum CompatibilityLevel { EveryoneMustHaveMod }

public enum VersionStrictness { EveryoneNeedSameModVersion }

// No network here: it only marks the plugin.
[AttributeUsage(AttributeTargets.Class)]
public class NetworkCompatibility : Attribute
{
    public NetworkCompatibility(CompatibilityLevel compatibility, VersionStrictness versionStrictness) { }
}

// Stand-in for NetFwTypeLib, the COM interop library of the Windows Firewall (HNetCfg.FwPolicy2,
// HNetCfg.FWRule). It holds only the interfaces and the enum that FirewallControl uses, so that
// the service compiles. Mono has no COM: Type.GetTypeFromProgID throws there, so FirewallControl
// returns false on this platform whatever is installed.
using System.Collections;

namespace NetFwTypeLib
{
    /// <summary>
    /// Whether a firewall rule allows or blocks the traffic it matches.
    /// </summary>
    public enum NET_FW_ACTION_
    {
        NET_FW_ACTION_BLOCK = 0,
        NET_FW_ACTION_ALLOW = 1,
        NET_FW_ACTION_MAX = 2
    }

    /// <summary>
    /// One firewall rule.
    /// </summary>
    public interface INetFwRule
    {
        string Name { get; set; }
        string Description { get; set; }
        string ApplicationName { get; set; }
        NET_FW_ACTION_ Action { get; set; }
        bool Enabled { get; set; }
        string InterfaceTypes { get; set; }
        int Protocol { get; set; }
        string LocalPorts { get; set; }
    }

    /// <summary>
    /// The firewall's rules, enumerable as INetFwRule.
    /// </summary>
    public interface INetFwRules : IEnumerable
    {
        void Add(INetFwRule rule);
        void Remove(string name);
    }

    /// <summary>
    /// The firewall policy that holds the rules.
    /// </summary>
    public interface INetFwPolicy2
    {
        INetFwRules Rules { get; }
    }
}

namespace BrimerelFisher.Xcalibur.AcquireX.Contracts.Model;

/// <summary>
/// Reads only the version of an experiment file, so that the matching step of the chain can be chosen.
/// </summary>
public class AcquireXExperimentVersionOnly
{
    public string Version { get; set; }
}

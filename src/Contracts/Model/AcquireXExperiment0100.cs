using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace BrimerelFisher.Xcalibur.AcquireX.Contracts.Model;

/// <summary>
/// Experiment in schema 1.00 (files with no version are read as 1.00). Only ever read, never written.
/// </summary>
public class AcquireXExperiment0100
{
    [Required]
    public string ExperimentName { get; set; }

    /// <summary>
    /// Name of an <see cref="AcquireXExperimentType"/> value.
    /// </summary>
    public string ExperimentType { get; set; }

    public string StorageFolder { get; set; }

    public string SelectedTrayName { get; set; }

    public List<InjectionArray0100> InjectionArray { get; set; }

    public List<InjectionArray0100> SequenceGridArray { get; set; }

    public int ExclusionIntensityFactor { get; set; }

    public string SelectedPreferredIons { get; set; }

    public double ExclusionWindowSeconds { get; set; }

    public bool AutomaticallyAddIsotopes { get; set; }

    public int ExclusionPeakWindowExtension { get; set; }

    public int InclusionPeakWindowExtension { get; set; }

    public int InclusionIntensityFactor { get; set; }

    public string BlankMethod { get; set; }

    public string MS2Method { get; set; }

    public string Version { get; set; }
}

/// <summary>
/// Injection or sequence grid entry in schema 1.00.
/// </summary>
public class InjectionArray0100
{
    public string SequenceItemType { get; set; }

    /// <summary>
    /// 1 blank, 2 standard, 3 QC sample, anything else a sample.
    /// </summary>
    public int SampleType { get; set; }

    public string Name { get; set; }

    public bool Matrix { get; set; }

    public string InstMethod { get; set; }

    public string InstMethod2 { get; set; }

    public string VialPosition { get; set; }

    public double InjVol { get; set; }

    public bool BlankFromIdBlock { get; set; }

    public List<Detail0100> Details { get; set; }
}

/// <summary>
/// Detail of an injection in schema 1.00.
/// </summary>
public class Detail0100
{
    public string Description { get; set; }
}

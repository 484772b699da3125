/*
 * Holds the 2.00 experiment model, the first shape in which injections carry a GroupId and the
 * experiment keeps a dictionary of group parameters keyed by those ids. All four types are
 * immutable: constructors set every value once and the properties are get-only. This schema lacks
 * what later schemas add. The experiment has no AdditionalFlag and injections have no
 * AdditionalText. The processing parameters stop at the seven values that 1.00 held at the
 * experiment's top level, with no list thresholds or tolerances.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace BrimerelFisher.Xcalibur.AcquireX.Contracts.Model;

/// <summary>
/// Experiment in schema 2.00 (also tagged V0200): injections are filed under groups of parameters.
/// </summary>
public class AcquireXExperiment0200EA
{
    /// <summary>
    /// Arguments are stored as given; the lists and dictionary are kept by reference and not
    /// copied, so later changes through the caller's references show here.
    /// </summary>
    public AcquireXExperiment0200EA(
        string experimentName,
        AcquireXExperimentType experimentType,
        string storageFolder,
        string selectedTrayName,
        bool useNameExtension,
        List<Injection0200EA> injections,
        List<Injection0200EA> sequenceGridArray,
        string version,
        Dictionary<string, AcquireXGroupParameters0200EA> groupParametersDictionary)
    {
        ExperimentName = experimentName;
        ExperimentType = experimentType;
        StorageFolder = storageFolder;
        SelectedTrayName = selectedTrayName;
        UseNameExtension = useNameExtension;
        Injections = injections;
        SequenceGridArray = sequenceGridArray;
        Version = version;
        GroupParametersDictionary = groupParametersDictionary;
    }

    [Required]
    public string ExperimentName { get; }

    public AcquireXExperimentType ExperimentType { get; }

    public string StorageFolder { get; }

    public string SelectedTrayName { get; }

    public bool UseNameExtension { get; }

    public List<Injection0200EA> Injections { get; }

    public List<Injection0200EA> SequenceGridArray { get; }

    public string Version { get; }

    public Dictionary<string, AcquireXGroupParameters0200EA> GroupParametersDictionary { get; }
}

/// <summary>
/// Injection or sequence grid entry in schema 2.00; GroupId is a key of the experiment's groups.
/// </summary>
public class Injection0200EA
{
    /// <summary>
    /// Same parameters as the later injection constructors minus additionalText. Building a later
    /// injection from one of these needs a value for that argument from elsewhere.
    /// </summary>
    public Injection0200EA(
        string sequenceItemType,
        int sampleType,
        string name,
        bool matrix,
        string instMethod,
        string instMethod2,
        string vialPosition,
        double injVol,
        bool blankFromIdBlock,
        string groupId,
        AcquireXSampleType acquireXSampleType,
        List<Detail> details)
    {
        SequenceItemType = sequenceItemType;
        SampleType = sampleType;
        Name = name;
        Matrix = matrix;
        InstMethod = instMethod;
        InstMethod2 = instMethod2;
        VialPosition = vialPosition;
        InjVol = injVol;
        BlankFromIdBlock = blankFromIdBlock;
        GroupId = groupId;
        AcquireXSampleType = acquireXSampleType;
        Details = details;
    }

    public string SequenceItemType { get; }

    public int SampleType { get; }

    public string Name { get; }

    public bool Matrix { get; }

    public string InstMethod { get; }

    public string InstMethod2 { get; }

    public string VialPosition { get; }

    public double InjVol { get; }

    public bool BlankFromIdBlock { get; }

    public string GroupId { get; }

    public AcquireXSampleType AcquireXSampleType { get; }

    public List<Detail> Details { get; }
}

/// <summary>
/// Methods and processing parameters of one group in schema 2.00.
/// </summary>
public class AcquireXGroupParameters0200EA
{
    public AcquireXGroupParameters0200EA(
        string fullScanMethod,
        string msnTemplateMethod,
        AcquireXProcessingParameters0200EA processingParameters)
    {
        FullScanMethod = fullScanMethod;
        MsnTemplateMethod = msnTemplateMethod;
        ProcessingParameters = processingParameters;
    }

    public string FullScanMethod { get; }

    public string MsnTemplateMethod { get; }

    public AcquireXProcessingParameters0200EA ProcessingParameters { get; }
}

/// <summary>
/// Processing parameters of one group in schema 2.00.
/// </summary>
public class AcquireXProcessingParameters0200EA
{
    /// <summary>
    /// The latest processing type takes these seven values first and in this order, followed by the
    /// two list thresholds and mzTolerance, which an upgrade from 2.00 has to fill in. The tests
    /// expect an empty inclusion threshold for TopN and LabelCount and "5.00e+4" for SWATH and
    /// LipidID, with mzTolerance 5, or 0 for LipidID.
    /// </summary>
    public AcquireXProcessingParameters0200EA(
        int exclusionIntensityFactor,
        string selectedPreferredIons,
        double exclusionWindowSeconds,
        bool automaticallyAddIsotopes,
        int exclusionPeakWindowExtension,
        int inclusionPeakWindowExtension,
        int inclusionIntensityFactor)
    {
        ExclusionIntensityFactor = exclusionIntensityFactor;
        SelectedPreferredIons = selectedPreferredIons;
        ExclusionWindowSeconds = exclusionWindowSeconds;
        AutomaticallyAddIsotopes = automaticallyAddIsotopes;
        ExclusionPeakWindowExtension = exclusionPeakWindowExtension;
        InclusionPeakWindowExtension = inclusionPeakWindowExtension;
        InclusionIntensityFactor = inclusionIntensityFactor;
    }

    public int ExclusionIntensityFactor { get; }

    public string SelectedPreferredIons { get; }

    public double ExclusionWindowSeconds { get; }

    public bool AutomaticallyAddIsotopes { get; }

    public int ExclusionPeakWindowExtension { get; }

    public int InclusionPeakWindowExtension { get; }

    public int InclusionIntensityFactor { get; }
}

/*
 * Holds the latest experiment model, schema 2.0.0, as four immutable types nested by reference.
 * The experiment holds two lists of Injection and a dictionary of AcquireXGroupParameters keyed by
 * group id, and each group holds one AcquireXProcessingParameters. Every value is set once in a
 * constructor and read through a get-only property, so a change means building new objects from
 * the old values. Against 2.0.0.A2, the experiment gains SecondAdditionalFlag and the processing
 * parameters lose RtTolerance, while the injection fields stay the same. Nothing here checks that
 * an injection's GroupId names a dictionary key.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace BrimerelFisher.Xcalibur.AcquireX.Contracts.Model;

/// <summary>
/// Experiment in schema 2.0.0, the latest.
/// </summary>
public class AcquireXExperiment
{
    /// <summary>
    /// Each argument is stored as given, and the lists and dictionary are kept by reference, not
    /// copied. A caller that still holds them and changes them changes this experiment too, and
    /// null arguments are stored without a check.
    /// </summary>
    public AcquireXExperiment(
        string experimentName,
        AcquireXExperimentType experimentType,
        string storageFolder,
        string selectedTrayName,
        bool useNameExtension,
        bool additionalFlag,
        bool secondAdditionalFlag,
        List<Injection> injections,
        List<Injection> sequenceGridArray,
        string version,
        Dictionary<string, AcquireXGroupParameters> groupParametersDictionary)
    {
        ExperimentName = experimentName;
        ExperimentType = experimentType;
        StorageFolder = storageFolder;
        SelectedTrayName = selectedTrayName;
        UseNameExtension = useNameExtension;
        AdditionalFlag = additionalFlag;
        SecondAdditionalFlag = secondAdditionalFlag;
        Injections = injections;
        SequenceGridArray = sequenceGridArray;
        Version = version;
        GroupParametersDictionary = groupParametersDictionary;
    }

    /// <summary>
    /// This is the only validation attribute in the model; the tests expect content of any version
    /// with no ExperimentName to be refused with an ArgumentException and logged.
    /// </summary>
    [Required]
    public string ExperimentName { get; }

    public AcquireXExperimentType ExperimentType { get; }

    public string StorageFolder { get; }

    public string SelectedTrayName { get; }

    public bool UseNameExtension { get; }

    public bool AdditionalFlag { get; }

    /// <summary>
    /// Only this schema has it, so an experiment upgraded from 2.0.0.A2 or earlier has no stored
    /// value to copy into it.
    /// </summary>
    public bool SecondAdditionalFlag { get; }

    public List<Injection> Injections { get; }

    public List<Injection> SequenceGridArray { get; }

    /// <summary>
    /// The tests expect "2.0.0" here after any upgrade, while content read as it stands keeps the
    /// version string it had, such as "2.0.0.A2".
    /// </summary>
    public string Version { get; }

    public Dictionary<string, AcquireXGroupParameters> GroupParametersDictionary { get; }
}

/// <summary>
/// Injection or sequence grid entry in schema 2.0.0, the latest; GroupId is a key of the experiment's groups.
/// </summary>
public class Injection
{
    /// <summary>
    /// The parameters match Injection020000A1 and Injection020000A2 field for field and in the same
    /// order, so an injection of those schemas can be rebuilt here by passing each property across.
    /// </summary>
    public Injection(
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
        string additionalText,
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
        AdditionalText = additionalText;
        Details = details;
    }

    public string SequenceItemType { get; }

    /// <summary>
    /// The numeric code is kept beside AcquireXSampleType, which is derived from it when upgrading
    /// from 1.00. In the tests, SampleType 2 gives Standard, 3 gives QCSample and 7 gives
    /// BioPharmSample.
    /// </summary>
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

    public string AdditionalText { get; }

    public List<Detail> Details { get; }
}

/// <summary>
/// Methods and processing parameters of one group in schema 2.0.0, the latest.
/// </summary>
public class AcquireXGroupParameters
{
    public AcquireXGroupParameters(
        string fullScanMethod,
        string msnTemplateMethod,
        AcquireXProcessingParameters processingParameters)
    {
        FullScanMethod = fullScanMethod;
        MsnTemplateMethod = msnTemplateMethod;
        ProcessingParameters = processingParameters;
    }

    public string FullScanMethod { get; }

    public string MsnTemplateMethod { get; }

    public AcquireXProcessingParameters ProcessingParameters { get; }
}

/// <summary>
/// Processing parameters of one group in schema 2.0.0, the latest.
/// </summary>
public class AcquireXProcessingParameters
{
    /// <summary>
    /// Takes the 2.0.0.A1 values in their order, then mzTolerance. The two list thresholds are
    /// strings such as "5.00e+4", not numbers, so they hold whatever text was entered.
    /// </summary>
    public AcquireXProcessingParameters(
        int exclusionIntensityFactor,
        string selectedPreferredIons,
        double exclusionWindowSeconds,
        bool automaticallyAddIsotopes,
        int exclusionPeakWindowExtension,
        int inclusionPeakWindowExtension,
        int inclusionIntensityFactor,
        string exclusionListIntensityThreshold,
        string inclusionListIntensityThreshold,
        int mzTolerance)
    {
        ExclusionIntensityFactor = exclusionIntensityFactor;
        SelectedPreferredIons = selectedPreferredIons;
        ExclusionWindowSeconds = exclusionWindowSeconds;
        AutomaticallyAddIsotopes = automaticallyAddIsotopes;
        ExclusionPeakWindowExtension = exclusionPeakWindowExtension;
        InclusionPeakWindowExtension = inclusionPeakWindowExtension;
        InclusionIntensityFactor = inclusionIntensityFactor;
        ExclusionListIntensityThreshold = exclusionListIntensityThreshold;
        InclusionListIntensityThreshold = inclusionListIntensityThreshold;
        MzTolerance = mzTolerance;
    }

    public int ExclusionIntensityFactor { get; }

    public string SelectedPreferredIons { get; }

    public double ExclusionWindowSeconds { get; }

    public bool AutomaticallyAddIsotopes { get; }

    public int ExclusionPeakWindowExtension { get; }

    public int InclusionPeakWindowExtension { get; }

    public int InclusionIntensityFactor { get; }

    public string ExclusionListIntensityThreshold { get; }

    public string InclusionListIntensityThreshold { get; }

    /// <summary>
    /// The tests expect an upgrade from 2.00 to set 5 here, or 0 for LipidID. An upgrade from
    /// 2.0.0.A2 keeps a stored 9 for LipidID but puts 5 for TopN.
    /// </summary>
    public int MzTolerance { get; }
}

using System;
using System.IO;
using Newtonsoft.Json;
using BrimerelFisher.UXLibrary.Common.Logging;
using BrimerelFisher.Xcalibur.AcquireX.Contracts.Model;

namespace BrimerelFisher.Xcalibur.AcquireX.Parts.Helpers;

/// <summary>
/// Entry point for reading, upgrading, writing and supplying defaults for experiment files. Only
/// the latest schema is ever returned or written.
/// </summary>
public class XsldHelper
{
    // set default processing parameters in spec and vs program
    private const int ExclusionIntensityFactor = 3; // Threshold
    private const string SelectedPreferredIons = "[M+H]+1; [M-H]-1;"; // Whitelist
    private const double ExclusionWindowSeconds = 10; // Exclusion Duration
    private const bool AutomaticallyAddIsotopes = false;
    private const int ExclusionPeakWindowExtension = 0; // Exclusion Extension
    private const int InclusionPeakWindowExtension = 0; // Inclusion Extension
    private const int InclusionIntensityFactor = 50; // Inclusion Threshold
        
    private readonly ILogger _logger;
        
    public XsldHelper(ILogger logger)
    {
        _logger = logger;
    }
    
    /// <summary>
    /// Reads acquireX XSLD experiment from file and returns it as serialized string (latest version only)
    /// </summary>
    /// <param name="fullFilePath">acquireX XSLD file's full path (as selected in Experiment selection screen)</param>
    /// <returns>latest schema AcquireXExperiment object serialized string</returns>
    public string OpenFileToLatestSchemaString(string fullFilePath)
    {
        // The file is upgraded to the latest schema before it is serialized, so the string
        // returned is always in the current format.
        var experiment = OpenFileToLatestSchema(fullFilePath);
        return JsonConvert.SerializeObject(experiment);
    }

    /// <summary>
    /// Deserializes XSLD experiment from experiment content and returns it as serialized string (latest version only)
    /// </summary>
    /// <param name="content">acquireX XSLD experiment content</param>
    /// <returns>latest schema AcquireXExperiment object serialized string</returns>
    public string DeserializeToLatestSchemaString(string content)
    {
        var experiment = DeserializeToLatestSchema(content);
        return JsonConvert.SerializeObject(experiment);
    }
    
    // this could be deprecated by passing version but we keep it to avoid any backward incompatibility in any device/program base
    /// <summary>
    /// Deserializes AcquireXSLD experiment from latest schema content and returns it
    /// </summary>
    /// <remarks>It is deprecated and shouldn't be used unless it's really necessary to keep compatibility, latest schema
    /// experiment is returned, ready to be used</remarks>
    /// <param name="content">acquireX XSLD experiment content</param>
    /// <returns>latest schema AcquireXExperiment object</returns>
    public AcquireXExperiment DeserializeLatestSchemaString(string content)
    {
        // No version detection, upgrade or validation happens here, so the content must already be
        // in the latest schema.
        return JsonConvert.DeserializeObject<AcquireXExperiment>(content);
    }

    /// <summary>
    /// Serializes AcquireXSLD experiment from latest schema content and returns it as string
    /// </summary>
    /// <param name="experiment">acquireX XSLD experiment content, latest schema only</param>
    /// <returns>latest schema AcquireXExperiment object serialized as string</returns>
    public string Serialize(AcquireXExperiment experiment)
    {
        return JsonConvert.SerializeObject(experiment);
    }
        
    /// <summary>
    /// Reads acquireX XSLD experiment from file and returns it (latest version only)
    /// </summary>
    /// <param name="fullFilePath">acquireX XSLD file's full path (as selected in Experiment selection screen)</param>
    /// <returns>latest schema AcquireXExperiment object</returns>
    public AcquireXExperiment OpenFileToLatestSchema(string fullFilePath)
    {
        // Both checks throw ArgumentException rather than IO exceptions, so callers get the same
        // exception type for a bad path and a missing file.
        if (string.IsNullOrWhiteSpace(fullFilePath))
        {
            throw new ArgumentException("OpenFileToLatestSchema: Invalid full file path");
        }

        if (!File.Exists(fullFilePath))
        {
            throw new ArgumentException("OpenFileToLatestSchema: file does not exist");
        }
            
        var fileContent = File.ReadAllText(fullFilePath);
        return DeserializeToLatestSchema(fileContent);
    }
        
    /// <summary>
    /// Deserializes XSLD experiment from experiment content and returns it (latest version only)
    /// </summary>
    /// <param name="content">acquireX XSLD experiment content</param>
    /// <returns>latest schema AcquireXExperiment object</returns>
    // identify version and deserialize/convert
    public AcquireXExperiment DeserializeToLatestSchema(string content)
    {
        // Reads only the version field first so the right step in the chain can be chosen. A
        // missing or blank version is treated as the oldest format.
        var contentInJsonExperimentVersionOnly = JsonConvert.DeserializeObject<AcquireXExperimentVersionOnly>(content);
        var version = string.IsNullOrWhiteSpace(contentInJsonExperimentVersionOnly.Version) 
            ? AcquireXExperiment0000To0100.GetVersionString() 
            : contentInJsonExperimentVersionOnly.Version;

        return GetContentInLatestSchema(content, version);
    }
        
    /// <summary>
    /// Persists (writes to file) XSLD experiment (in latest schema version only)
    /// </summary>
    /// <param name="experiment">acquireX XSLD experiment with latest schema version</param>
    /// <param name="fullFilePath">Full path to XSLD experiment file to write to</param>
    /// <param name="allowOverwrite">If set to true and file exists, it's overwritten</param>
    public void Persist(AcquireXExperiment experiment, string fullFilePath, bool allowOverwrite)
    {
        if (string.IsNullOrWhiteSpace(fullFilePath))
        {
            throw new ArgumentException("Persist: Invalid full file path");
        }
            
        // When overwriting is not allowed, an existing file raises an error before anything is
        // written. WriteAllText replaces the whole file.
        if (!allowOverwrite && File.Exists(fullFilePath))
        {
            throw new ArgumentException("Persist: destination file exists");
        }
            
        File.WriteAllText(fullFilePath, JsonConvert.SerializeObject(experiment));
    }
    
    public string GetLatestExperimentSchemaVersion()
    {
        return AcquireXExperiment020000A2To020000.GetVersionString();
    }

    public string GetDefaultExclusionListIntensityThreshold()
    {
        return AcquireXExperiment0200EATo020000A1.GetDefaultExclusionListIntensityThreshold();
    }

    public string GetDefaultInclusionListIntensityThreshold()
    {
        return AcquireXExperiment0200EATo020000A1.GetDefaultInclusionListIntensityThreshold();
    }

    public int GetDefaultMassTolerance()
    {
        // The mass and retention-time tolerance defaults belong to the A1-to-A2 step, so these
        // values follow that class.
        return AcquireXExperiment020000A1To020000A2.GetDefaultMassTolerance();
    }

    public int GetDefaultRtTolerance()
    {
        return AcquireXExperiment020000A1To020000A2.GetDefaultRtTolerance();
    }

    public AcquireXProcessingParameters GetDefaultProcessingParameters()
    {
        // The argument order must match the AcquireXProcessingParameters constructor exactly,
        // because several parameters share the same type and a swap would still compile.
        var processingParameters = new AcquireXProcessingParameters(
            ExclusionIntensityFactor,
            SelectedPreferredIons,
            ExclusionWindowSeconds,
            AutomaticallyAddIsotopes,
            ExclusionPeakWindowExtension,
            InclusionPeakWindowExtension,
            InclusionIntensityFactor,
            GetDefaultExclusionListIntensityThreshold(),
            GetDefaultInclusionListIntensityThreshold(),
            GetDefaultMassTolerance());

        return processingParameters;
    }

    /// <summary>
    /// Deserializes acquireX XSLD experiment from experiment content of any version and upgrades it in latest schema
    /// version if needed
    /// </summary>
    /// <param name="fileContent">acquireX XSLD experiment content</param>
    /// <param name="version">acquireX XSLD experiment version, derived in calling method from file content</param>
    /// <returns>latest schema AcquireXExperiment object</returns>
    /// <exception cref="ArgumentException">If experiment is not valid, because validation failed (DataAnnotations)</exception>
    private AcquireXExperiment GetContentInLatestSchema(string fileContent, string version)
    {
        // number of experiment conversions from V1.0.0 to latest version is expected to grow slowly because
        // we are not so certain that xsld PG files will change a lot in near future
        // because of that we upgrades experiment like this to new deserialized experiment instance which is easier
        // we could try to fit this in Automapper, but this is longer to implement and harder to test and more complicated, because
        // most of conversions between versions could be as simple as converting the object (new properties are auto-deserialized)
        var (experiment0000Instance, isUpgraded0000) = 
            AcquireXExperiment0000To0100.Deserialize(version, fileContent, _logger);
        // The steps must run oldest to newest. Each one takes the previous result and flag: the
        // step matching the file's version deserializes it, and every step after it converts. If
        // no step matches the version, the result is null.
        var (experiment0200EAInstance, isUpgraded0200EA) = 
            AcquireXExperiment0100To0200EA.DeserializeOrUpgrade(isUpgraded0000, version, fileContent, experiment0000Instance, _logger);
        var (experiment020000A1Instance, isUpgraded020000A1) = 
            AcquireXExperiment0200EATo020000A1.DeserializeOrUpgrade(isUpgraded0200EA, version, fileContent, experiment0200EAInstance, _logger);
        var (experiment020000A2Instance, isUpgraded020000A2) = 
            AcquireXExperiment020000A1To020000A2.DeserializeOrUpgrade(isUpgraded020000A1, version, fileContent, experiment020000A1Instance, _logger);
        var (latestExperiment, _) = 
            AcquireXExperiment020000A2To020000.DeserializeOrUpgrade(isUpgraded020000A2, version, fileContent, experiment020000A2Instance, _logger);

        return latestExperiment;
    }
}

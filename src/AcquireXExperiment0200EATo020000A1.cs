using System.Collections.Generic;
using System.Linq;
using BrimerelFisher.UXLibrary.Common.Logging;
using BrimerelFisher.Xcalibur.AcquireX.Contracts.Model;

namespace BrimerelFisher.Xcalibur.AcquireX.Parts.Helpers;

/// <summary>
/// Upgrade step from 2.0.0.EA to 2.0.0.A1. It adds the list intensity thresholds and an extra
/// injection field.
/// </summary>
internal static class AcquireXExperiment0200EATo020000A1
{
    /// <summary>
    /// These threshold strings are written into upgraded group parameters and exposed as defaults
    /// through XsldHelper, so changing them changes both the upgrade result and the defaults.
    /// </summary>
    private const string ExclusionListIntensityThreshold = "5.00e+4";
    private const string InclusionListIntensityThreshold = "5.00e+4";

    // version strings
    private static string v020000A1 = "2.0.0.A1";

    /// <summary>
    /// Deserializes acquireX experiment from json (if it's already on default vs program), or upgrades from json in
    /// previous experiment version and returns it (converts group parameters version 2.0.0.EA type)
    /// </summary>
    /// <param name="isUpgrade">AcquireX experiment json content is upgraded from previous version</param>
    /// <param name="versionInFile">Version in file, to be compared with experiment's e.g. 2.0.0.EA</param>
    /// <param name="fileContent">AcquireX experiment file content</param>
    /// <param name="acquireXExperiment0200">Existing experiment instance to be upgraded</param>
    /// <param name="logger">Logger used to log exceptions</param>
    /// <returns>Upgraded or deserialized experiment with returned bool saying if the experiment is upgraded (or not)</returns>
    public static (AcquireXExperiment020000A1, bool) DeserializeOrUpgrade(
        bool isUpgrade, 
        string versionInFile, 
        string fileContent, 
        AcquireXExperiment0200EA acquireXExperiment0200, 
        ILogger logger)
    {
        // If this file is already 2.0.0.A1, it is deserialized and validated here, and the
        // returned true makes every later step upgrade from this instance.
        var (experiment, isExperimentUpgraded) = AcquireXExperimentUpgradeHelper.DeserializeOrUpgrade(
            isUpgrade, versionInFile, fileContent,
            acquireXExperiment0200,
            // if experiment schema version matches the one we're looking for, don't upgrade, deserialize it
            version => version.Equals(v020000A1),
            // if experiment schema version doesn't match the one we're looking for, upgrade schema
            UpgradeFrom0200EATo020000A1, logger);

        return (experiment, isExperimentUpgraded);
    }
    
    public static string GetVersionString()
    {
        return v020000A1;
    }
    
    /// <summary>
    /// Upgrades the experiment from previous version to own version (converts group parameters version 2.0.0.EA to 2.0.0.A1 type)
    /// </summary>
    /// <param name="acquireXExperiment0200">Existing experiment instance to be upgraded</param>
    /// <returns>Upgraded acquireX experiment instance</returns>
    private static AcquireXExperiment020000A1 UpgradeFrom0200EATo020000A1(
        AcquireXExperiment0200EA acquireXExperiment0200)
    {
        // Empty lists are the fallback so the A1 experiment never holds null injection lists.
        var injections020000A1 = new List<Injection020000A1>();
        if (acquireXExperiment0200.Injections != null && acquireXExperiment0200.Injections.Any())
        {
            injections020000A1 = ConvertInjections0200To020000A1(acquireXExperiment0200.Injections);
        }

        var sequenceGridInjections020000A1 = new List<Injection020000A1>();
        if (acquireXExperiment0200.SequenceGridArray != null && acquireXExperiment0200.SequenceGridArray.Any())
        {
            sequenceGridInjections020000A1 = ConvertInjections0200To020000A1(acquireXExperiment0200.SequenceGridArray);
        }
        
        var groupParameters020000A1 = new Dictionary<string, AcquireXGroupParameters020000A1>();
        if (acquireXExperiment0200.GroupParametersDictionary?.Keys != null && acquireXExperiment0200.GroupParametersDictionary.Keys.Any())
        {
            groupParameters020000A1 = ConvertGroupParameters0200To020000A1(acquireXExperiment0200.ExperimentType, 
                acquireXExperiment0200.GroupParametersDictionary);
        }
        
        // The false argument is a fixed value for the A1 format, and v020000A1 records the version
        // this step produces.
        var acquireXExperiment020000A1 = new AcquireXExperiment020000A1(
            acquireXExperiment0200.ExperimentName,
            acquireXExperiment0200.ExperimentType,
            acquireXExperiment0200.StorageFolder,
            acquireXExperiment0200.SelectedTrayName,
            acquireXExperiment0200.UseNameExtension,
            false,
            injections020000A1,
            sequenceGridInjections020000A1,
            v020000A1,
            groupParameters020000A1);

        return acquireXExperiment020000A1;
    }

    /// <summary>
    /// Returns null when the input is null or empty, and otherwise keeps the input order
    /// one-to-one.
    /// </summary>
    private static List<Injection020000A1> ConvertInjections0200To020000A1(List<Injection0200EA> injections0200)
    {
        List<Injection020000A1> injections020000A1 = null;
        if (injections0200 != null && injections0200.Any())
        {
            injections020000A1 = new List<Injection020000A1>();
            
            foreach (var injectionParameters in injections0200)
            {
                // The new field in position twelve always starts as string.Empty.
                var injection =
                    new Injection020000A1(
                        injectionParameters.SequenceItemType,
                        injectionParameters.SampleType,
                        injectionParameters.Name,
                        injectionParameters.Matrix,
                        injectionParameters.InstMethod,
                        injectionParameters.InstMethod2,
                        injectionParameters.VialPosition,
                        injectionParameters.InjVol,
                        injectionParameters.BlankFromIdBlock,
                        injectionParameters.GroupId,
                        injectionParameters.AcquireXSampleType,
                        string.Empty,
                        injectionParameters.Details);

                injections020000A1.Add(injection);
            }
        }

        return injections020000A1;
    }
    
    /// <summary>
    /// Returns null if there are no keys. The thresholds are reset rather than copied because the
    /// EA format has no such fields.
    /// </summary>
    private static Dictionary<string, AcquireXGroupParameters020000A1> ConvertGroupParameters0200To020000A1(
        AcquireXExperimentType type,
        Dictionary<string, AcquireXGroupParameters0200EA> parameters0200)
    {
        if (parameters0200?.Keys != null && parameters0200.Keys.Any())
        {
            var parameters020000A1 = new Dictionary<string, AcquireXGroupParameters020000A1>();
            
            // parameters are simply copied (except list intensity thresholds, which are set to defaults)
            foreach (var key in parameters0200.Keys)
            {
                // default inclusion list intensity threshold
                var listIntensityThreshold = type == AcquireXExperimentType.TopN ||
                                             type == AcquireXExperimentType.LabelCount
                    ? string.Empty
                    : InclusionListIntensityThreshold;

                var dictParameters0200 = parameters0200[key];
                
                var processing020000A1 = new AcquireXProcessingParameters020000A1(
                    dictParameters0200.ProcessingParameters.ExclusionIntensityFactor,
                    dictParameters0200.ProcessingParameters.SelectedPreferredIons,
                    dictParameters0200.ProcessingParameters.ExclusionWindowSeconds,
                    dictParameters0200.ProcessingParameters.AutomaticallyAddIsotopes,
                    dictParameters0200.ProcessingParameters.ExclusionPeakWindowExtension,
                    dictParameters0200.ProcessingParameters.InclusionPeakWindowExtension,
                    dictParameters0200.ProcessingParameters.InclusionIntensityFactor,
                    ExclusionListIntensityThreshold,
                    listIntensityThreshold);
                var parameters020000A1Value = new AcquireXGroupParameters020000A1(
                    dictParameters0200.FullScanMethod,
                    dictParameters0200.MsnTemplateMethod,
                    processing020000A1);

                parameters020000A1.Add(key, parameters020000A1Value);
            }

            return parameters020000A1;
        }

        return null;
    }

    public static string GetDefaultExclusionListIntensityThreshold()
    {
        return ExclusionListIntensityThreshold;
    }

    public static string GetDefaultInclusionListIntensityThreshold()
    {
        return InclusionListIntensityThreshold;
    }
}

using System.Collections.Generic;
using System.Linq;
using BrimerelFisher.UXLibrary.Common.Logging;
using BrimerelFisher.Xcalibur.AcquireX.Contracts.Model;

namespace BrimerelFisher.Xcalibur.AcquireX.Parts.Helpers;

/// <summary>
/// Final step of the upgrade chain: turns a 2.0.0.A2 experiment into the current 2.0.0 schema, or
/// reads a file that is already 2.0.0 directly.
/// </summary>
internal static class AcquireXExperiment020000A2To020000
{
    // set default exclusion/inclusion mass tolerance in spec and vs program
    private const int MzTolerance = 5;
    
    // version strings
    private static string v020000 = "2.0.0";
    
    /// <summary>
    /// Deserializes acquireX experiment from json (if it's already on default vs program), or upgrades from json in
    /// previous experiment version and returns it (converts group parameters version 2.0.0.A2 to 2.0.0 type)
    /// </summary>
    /// <param name="isUpgrade">AcquireX experiment json content is upgraded from previous version</param>
    /// <param name="versionInFile">Version in file, to be compared with experiment's e.g. 2.0.0.A1</param>
    /// <param name="fileContent">AcquireX experiment file content</param>
    /// <param name="acquireXExperiment020000A2">Existing experiment instance to be upgraded</param>
    /// <param name="logger">Logger used to log exceptions</param>
    /// <returns>Upgraded or deserialized experiment with returned bool saying if the experiment is upgraded (or not)</returns>
    public static (AcquireXExperiment, bool) DeserializeOrUpgrade(
        bool isUpgrade, 
        string versionInFile, 
        string fileContent, 
        AcquireXExperiment020000A2 acquireXExperiment020000A2, 
        ILogger logger)
    {
        // When an earlier step has upgraded, the helper converts the passed instance and ignores
        // the file content. When the file is already 2.0.0, the helper deserializes and validates
        // the content. In any other case it returns null and false.
        var (experiment, isExperimentUpgraded) = AcquireXExperimentUpgradeHelper.DeserializeOrUpgrade(
            isUpgrade, versionInFile, fileContent,
            acquireXExperiment020000A2,
            // if experiment schema version matches the one we're looking for, don't upgrade, deserialize it
            version => version.Equals(v020000),
            // if experiment schema version doesn't match the one we're looking for, upgrade schema
            UpgradeFrom020000A2To020000, logger);

        return (experiment, isExperimentUpgraded);
    }
    
    /// <summary>
    /// XsldHelper reports this value as the latest schema version, so it has to track the newest
    /// step in the chain.
    /// </summary>
    public static string GetVersionString()
    {
        return v020000;
    }
    
    /// <summary>
    /// Upgrades the experiment from previous version to own version (converts group parameters version 2.0.0.A2 to 2.0.0 type)
    /// </summary>
    /// <param name="acquireXExperiment020000A2">Existing experiment instance to be upgraded</param>
    /// <returns>Upgraded acquireX experiment instance</returns>
    private static AcquireXExperiment UpgradeFrom020000A2To020000(AcquireXExperiment020000A2 acquireXExperiment020000A2)
    {
        // The lists start empty rather than null, so an experiment without injections comes out
        // with empty lists. The converter returns null for empty input, which is why it runs only
        // when items exist.
        var injections020000 = new List<Injection>();
        if (acquireXExperiment020000A2.Injections != null && acquireXExperiment020000A2.Injections.Any())
        {
            injections020000 = ConvertInjections020000A2To020000(acquireXExperiment020000A2.Injections);
        }

        var sequenceGridInjections020000 = new List<Injection>();
        if (acquireXExperiment020000A2.SequenceGridArray != null && acquireXExperiment020000A2.SequenceGridArray.Any())
        {
            sequenceGridInjections020000 = ConvertInjections020000A2To020000(acquireXExperiment020000A2.SequenceGridArray);
        }
        
        // An empty or missing dictionary becomes an empty one here, whereas the converter would
        // return null.
        var groupParameters020000 = new Dictionary<string, AcquireXGroupParameters>();
        if (acquireXExperiment020000A2.GroupParametersDictionary?.Keys != null && acquireXExperiment020000A2.GroupParametersDictionary.Keys.Any())
        {
            groupParameters020000 = ConvertGroupParameters020000A2To020000(acquireXExperiment020000A2.ExperimentType, 
                acquireXExperiment020000A2.GroupParametersDictionary);
        }
        
        // The two false arguments are fixed values for the 2.0.0 format, and v020000 stamps the
        // result as the current version.
        var acquireXExperiment020000 = new AcquireXExperiment(
            acquireXExperiment020000A2.ExperimentName,
            acquireXExperiment020000A2.ExperimentType,
            acquireXExperiment020000A2.StorageFolder,
            acquireXExperiment020000A2.SelectedTrayName,
            acquireXExperiment020000A2.UseNameExtension,
            false,
            false,
            injections020000,
            sequenceGridInjections020000,
            v020000,
            groupParameters020000);

        return acquireXExperiment020000;
    }

    /// <summary>
    /// Returns null for a null or empty list. Callers guard against this so they never store that
    /// null.
    /// </summary>
    private static List<Injection> ConvertInjections020000A2To020000(List<Injection020000A2> injections020000A2)
    {
        List<Injection> injections020000 = null;
        if (injections020000A2 != null && injections020000A2.Any())
        {
            injections020000 = new List<Injection>();
            
            foreach (var injectionParameters in injections020000A2)
            {
                var injection =
                    new Injection(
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
                        injectionParameters.AdditionalText,
                        injectionParameters.Details);

                injections020000.Add(injection);
            }
        }

        return injections020000;
    }
    
    /// <summary>
    /// Returns null when there are no keys. Every key is carried over unchanged, so the output has
    /// the same number of entries as the input.
    /// </summary>
    private static Dictionary<string, AcquireXGroupParameters> ConvertGroupParameters020000A2To020000(
        AcquireXExperimentType type,
        Dictionary<string, AcquireXGroupParameters020000A2> parameters020000A2)
    {
        if (parameters020000A2?.Keys != null && parameters020000A2.Keys.Any())
        {
            var parameters020000 = new Dictionary<string, AcquireXGroupParameters>();
            
            // parameters are simply copied (except mass tolerance, which is reset to default for all but LipidID)
            foreach (var key in parameters020000A2.Keys)
            {
                // Assumes every entry has non-null ProcessingParameters. A null value would throw
                // here and abort the whole load.
                var dictParameters020000A2 = parameters020000A2[key];

                // default exclusion/inclusion mass tolerance 
                var massTolerance = type == AcquireXExperimentType.LipidID ? dictParameters020000A2.ProcessingParameters.MzTolerance : MzTolerance;
                // All processing values are copied in order; only the last argument, the mass
                // tolerance, can change. For example, a TopN group stored with a tolerance of 10
                // comes out with 5, while a LipidID group keeps its 10.
                var processing020000 = new AcquireXProcessingParameters(
                    dictParameters020000A2.ProcessingParameters.ExclusionIntensityFactor,
                    dictParameters020000A2.ProcessingParameters.SelectedPreferredIons,
                    dictParameters020000A2.ProcessingParameters.ExclusionWindowSeconds,
                    dictParameters020000A2.ProcessingParameters.AutomaticallyAddIsotopes,
                    dictParameters020000A2.ProcessingParameters.ExclusionPeakWindowExtension,
                    dictParameters020000A2.ProcessingParameters.InclusionPeakWindowExtension,
                    dictParameters020000A2.ProcessingParameters.InclusionIntensityFactor,
                    dictParameters020000A2.ProcessingParameters.ExclusionListIntensityThreshold,
                    dictParameters020000A2.ProcessingParameters.InclusionListIntensityThreshold,
                    massTolerance);
                var parameters020000Value = new AcquireXGroupParameters(
                    dictParameters020000A2.FullScanMethod,
                    dictParameters020000A2.MsnTemplateMethod,
                    processing020000);

                parameters020000.Add(key, parameters020000Value);
            }

            return parameters020000;
        }

        return null;
    }
}

/*
 * Reads a 2.0.0.A2 experiment file, or upgrades a 2.0.0.A1 experiment to it, through the shared
 * helper. The upgrade copies injections and sequence grid rows field by field and fills one new
 * injection slot with an empty string. It also rebuilds each group's processing parameters with
 * two added tolerances, which are set to defaults only for SWATH experiments and to 0 otherwise.
 * The same defaults are exposed through GetDefaultMassTolerance and GetDefaultRtTolerance.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using BrimerelFisher.UXLibrary.Common;
using BrimerelFisher.UXLibrary.Common.Logging;
using BrimerelFisher.Xcalibur.AcquireX.Contracts.Model;

namespace BrimerelFisher.Xcalibur.AcquireX.Parts.Helpers
{
    internal static class AcquireXExperiment020000A1To020000A2
    {
        private static string v020000A2 = "2.0.0.A2";

        /// <summary>
        /// Default mass tolerance written into every group of a SWATH experiment on upgrade and
        /// returned by GetDefaultMassTolerance.
        /// </summary>
        private const int MzTolerance = 5;

        /// <summary>
        /// Default RT tolerance written into every group of a SWATH experiment on upgrade and
        /// returned by GetDefaultRtTolerance.
        /// </summary>
        private const int RtTolerance = 12;

        public static ValueTuple<AcquireXExperiment020000A2, bool> DeserializeOrUpgrade(bool isUpgrade, string versionInFile, string fileContent, AcquireXExperiment020000A1 acquireXExperiment020000A1, ILogger logger)
        {
            // Only the exact string "2.0.0.A2" counts as current. The predicate calls Equals on
            // the version it is given, so that version must not be null.
            var (acquireXExperiment020000A2, isExperimentUpgraded) =
                AcquireXExperimentUpgradeHelper
                    .DeserializeOrUpgrade<AcquireXExperiment020000A1, AcquireXExperiment020000A2>(
                        isUpgrade,
                        versionInFile,
                        fileContent,
                        acquireXExperiment020000A1,
                        version => version.Equals(v020000A2),
                        UpgradeFrom020000A1To020000A2,
                        logger);
            return (acquireXExperiment020000A2, isExperimentUpgraded);
        }

        public static string GetVersionString()
        {
            return v020000A2;
        }

        public static int GetDefaultMassTolerance()
        {
            return MzTolerance;
        }

        public static int GetDefaultRtTolerance()
        {
            return RtTolerance;
        }

        /// <summary>
        /// Each collection starts empty and is replaced only when the source has entries, so a null
        /// or empty source yields an empty list or dictionary in the A2 experiment, never null.
        /// </summary>
        private static AcquireXExperiment020000A2 UpgradeFrom020000A1To020000A2(AcquireXExperiment020000A1 acquireXExperiment020000A1)
        {
            List<Injection020000A2> injections = new List<Injection020000A2>();
            if (acquireXExperiment020000A1.Injections != null && acquireXExperiment020000A1.Injections.Any())
            {
                injections = ConvertInjections020000A1To020000A2(acquireXExperiment020000A1.Injections);
            }

            List<Injection020000A2> sequenceGridArray = new List<Injection020000A2>();
            if (acquireXExperiment020000A1.SequenceGridArray != null && acquireXExperiment020000A1.SequenceGridArray.Any())
            {
                sequenceGridArray = ConvertInjections020000A1To020000A2(acquireXExperiment020000A1.SequenceGridArray);
            }

            Dictionary<string, AcquireXGroupParameters020000A2> groupParametersDictionary = new Dictionary<string, AcquireXGroupParameters020000A2>();
            if ((acquireXExperiment020000A1.GroupParametersDictionary?.Keys != null) && acquireXExperiment020000A1.GroupParametersDictionary.Keys.Any())
            {
                groupParametersDictionary = ConvertGroupParameters020000A1To020000A2(acquireXExperiment020000A1.ExperimentType, acquireXExperiment020000A1.GroupParametersDictionary);
            }

            // UseNameExtension is carried over, the following flag is set to false, and the
            // version is stamped as 2.0.0.A2.
            var acquireXExperiment020000A2 = new AcquireXExperiment020000A2(
                acquireXExperiment020000A1.ExperimentName,
                acquireXExperiment020000A1.ExperimentType,
                acquireXExperiment020000A1.StorageFolder,
                acquireXExperiment020000A1.SelectedTrayName,
                acquireXExperiment020000A1.UseNameExtension,
                false,
                injections,
                sequenceGridArray,
                v020000A2,
                groupParametersDictionary);

            return acquireXExperiment020000A2;
        }

        /// <summary>
        /// Returns null, not an empty list, for null or empty input; UpgradeFrom020000A1To020000A2
        /// calls it only with non-empty lists, so its fields are never set to null this way.
        /// </summary>
        private static List<Injection020000A2> ConvertInjections020000A1To020000A2(List<Injection020000A1> injections020000A1)
        {
            List<Injection020000A2> injections020000A2 = null;
            if (injections020000A1 != null && injections020000A1.Any())
            {
                injections020000A2 = new List<Injection020000A2>();

                foreach (Injection020000A1 injection020000A1 in injections020000A1)
                {
                    // Every A1 field is passed through in order, and an empty string fills the new
                    // slot between the sample type and the details.
                    Injection020000A2 injection020000A2 = new Injection020000A2(
                        injection020000A1.SequenceItemType,
                        injection020000A1.SampleType,
                        injection020000A1.Name,
                        injection020000A1.Matrix,
                        injection020000A1.InstMethod,
                        injection020000A1.InstMethod2,
                        injection020000A1.VialPosition,
                        injection020000A1.InjVol,
                        injection020000A1.BlankFromIdBlock,
                        injection020000A1.GroupId,
                        injection020000A1.AcquireXSampleType,
                        string.Empty,
                        injection020000A1.Details);

                    injections020000A2.Add(injection020000A2);
                }
            }            

            return injections020000A2;
        }

        /// <summary>
        /// Returns null for a null or empty dictionary. Keys are kept unchanged, so the group ids
        /// stored on converted injections still find their groups.
        /// </summary>
        private static Dictionary<string, AcquireXGroupParameters020000A2> ConvertGroupParameters020000A1To020000A2(AcquireXExperimentType type, Dictionary<string, AcquireXGroupParameters020000A1> parameters020000A1)
        {
            if ((parameters020000A1?.Keys != null) && parameters020000A1.Keys.Any())
            {
                Dictionary<string, AcquireXGroupParameters020000A2> parameters020000A2 = new Dictionary<string, AcquireXGroupParameters020000A2>();

                foreach (string key in parameters020000A1.Keys)
                {
                    // Tolerances depend only on the experiment type, not on the group. A SWATH
                    // experiment gets 5 and 12 for every group, and any other type gets 0 and 0.
                    int massTolerance = type == AcquireXExperimentType.SWATH ? MzTolerance : 0;
                    int rtTolerance = type == AcquireXExperimentType.SWATH ? RtTolerance : 0;
                    AcquireXGroupParameters020000A1 groupParameter = parameters020000A1[key];

                    // The nine A1 processing values are copied in order, and the two tolerances
                    // are appended after them.
                    var processingParameters020000A2 = new AcquireXProcessingParameters020000A2(
                        groupParameter.ProcessingParameters.ExclusionIntensityFactor,
                        groupParameter.ProcessingParameters.SelectedPreferredIons,
                        groupParameter.ProcessingParameters.ExclusionWindowSeconds,
                        groupParameter.ProcessingParameters.AutomaticallyAddIsotopes,
                        groupParameter.ProcessingParameters.ExclusionPeakWindowExtension,
                        groupParameter.ProcessingParameters.InclusionPeakWindowExtension,
                        groupParameter.ProcessingParameters.InclusionIntensityFactor,
                        groupParameter.ProcessingParameters.ExclusionListIntensityThreshold,
                        groupParameter.ProcessingParameters.InclusionListIntensityThreshold,
                        massTolerance,
                        rtTolerance);

                    // FullScanMethod and MsnTemplateMethod are carried over unchanged alongside
                    // the rebuilt processing parameters.
                    AcquireXGroupParameters020000A2 groupParameters020000A2 = new AcquireXGroupParameters020000A2(
                        groupParameter.FullScanMethod,
                        groupParameter.MsnTemplateMethod,
                        processingParameters020000A2);

                    parameters020000A2.Add(key, groupParameters020000A2);
                }

                return parameters020000A2;
            }

            return null;
        }
    }
}

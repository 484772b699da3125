/*
 * Reads a version 2.00 EA experiment file, or upgrades a 1.00 experiment to that format, through
 * the shared helper. The upgrade parses the experiment type and converts the injection list and
 * the sequence grid into 2.00 injections, each tagged with the standard group id. It then wraps
 * the 1.00 method and processing settings into a single group stored under that same id. Injection
 * sample types are mapped from the 1.00 numeric code together with the matrix and blank-from-ID
 * flags, while sequence grid rows use a simpler blank-or-sample rule.
 */
namespace BrimerelFisher.Xcalibur.AcquireX.Parts.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using BrimerelFisher.UXLibrary.Common;
    using BrimerelFisher.UXLibrary.Common.Logging;
    using BrimerelFisher.Xcalibur.AcquireX.Contracts.Model;

    internal static class AcquireXExperiment0100To0200EA
    {
        public static ValueTuple<AcquireXExperiment0200EA, bool> DeserializeOrUpgrade(
            bool isUpgrade,
            string versionInFile,
            string fileContent,
            AcquireXExperiment0100 acquireXExperiment0100,
            ILogger logger)
        {
            // Both "2.00" and the older "V0200" spelling are accepted as already being in 2.00
            // format, and UpgradeFrom0100To0200EA is handed over as the conversion from a 1.00
            // experiment.
            var (acquireXExperiment0200EA, isExperimentUpgraded) =
                AcquireXExperimentUpgradeHelper.DeserializeOrUpgrade<AcquireXExperiment0100, AcquireXExperiment0200EA>(
                    isUpgrade,
                    versionInFile,
                    fileContent,
                    acquireXExperiment0100,
                    version => version == v0200 || version == v0200Old,
                    UpgradeFrom0100To0200EA,
                    logger);
            return (acquireXExperiment0200EA, isExperimentUpgraded);
        }

        public static string GetVersionString()
        {
            // Returns the current spelling "2.00", never the older "V0200" that is still accepted
            // on reading.
            return v0200;
        }

        #region non-Public members

        /// <summary>
        /// Older spelling of the 2.00 version, used only in the reading predicate; upgraded
        /// experiments are stamped with v0200.
        /// </summary>
        private static string v0200Old = "V0200";
        private static string v0200 = "2.00";
        private static AcquireXExperiment0200EA UpgradeFrom0100To0200EA(AcquireXExperiment0100 experiment0100)
        {
            // In 1.00 the experiment type is a string, so a value Enum.TryParse cannot turn into
            // an AcquireXExperimentType makes the whole upgrade throw instead of picking a type.
            if (!Enum.TryParse(experiment0100.ExperimentType, out AcquireXExperimentType acquireXExperimentType))
            {
                throw new ArgumentException("UpgradeFrom0100To0200: Cannot convert Experiment Type");
            }

            var injections = new List<Injection0200EA>();
            if (experiment0100.InjectionArray != null)
            {
                // A null entry in InjectionArray is not skipped: with code 0 and both flags false
                // it maps to BioPharmSample, its details become null, and
                // ConvertInjection0100To0200 builds a placeholder injection for it.
                injections.AddRange(
                    experiment0100.InjectionArray
                    .Select(
                        injection0100 => new
                        {
                            injection0100,
                            acquireXSampleType = ConvertInjectionSampleTypeToAcquireXSampleType(injection0100?.SampleType ?? 0, injection0100?.Matrix ?? false, injection0100?.BlankFromIdBlock ?? false)
                        })
                    .Select(
                        t => new
                        {
                            t.injection0100,
                            t.acquireXSampleType,
                            details = ConvertDetails0100To0200(t.injection0100?.Details)
                        })
                    .Select(
                        t => ConvertInjection0100To0200(
                            t.injection0100,
                            ConstantStrings.GroupStandardGroupId.ToString(),
                            t.acquireXSampleType,
                            t.details)));
            }

            var sequenceGridArray = new List<Injection0200EA>();
            if (experiment0100.SequenceGridArray != null)
            {
                foreach (var injection0100 in experiment0100.SequenceGridArray)
                {
                    // Sequence grid rows ignore the matrix and blank-from-ID flags, so code 1
                    // becomes DoeBlank and every other code, including 2, 3 or a null row, stays
                    // BioPharmSample.
                    var sampleType = AcquireXSampleType.BioPharmSample;
                    if (injection0100?.SampleType == 1)
                    {
                        sampleType = AcquireXSampleType.DoeBlank;
                    }

                    var details = ConvertDetails0100To0200(injection0100?.Details);
                    sequenceGridArray.Add(
                        ConvertInjection0100To0200(
                            injection0100,
                            ConstantStrings.GroupStandardGroupId.ToString(),
                            sampleType,
                            details));
                }
            }

            // 1.00 has no groups, so its experiment-level methods and processing settings become
            // one group keyed by the standard group id that every converted injection references.
            var groups = new Dictionary<string, AcquireXGroupParameters0200EA>();
            var processingParameters0200EA = new AcquireXProcessingParameters0200EA(
                experiment0100.ExclusionIntensityFactor,
                experiment0100.SelectedPreferredIons,
                experiment0100.ExclusionWindowSeconds,
                experiment0100.AutomaticallyAddIsotopes,
                experiment0100.ExclusionPeakWindowExtension,
                experiment0100.InclusionPeakWindowExtension,
                experiment0100.InclusionIntensityFactor);

            var groupParameters = new AcquireXGroupParameters0200EA(
                experiment0100.BlankMethod,
                experiment0100.MS2Method,
                processingParameters0200EA);

            groups.Add(ConstantStrings.GroupStandardGroupId.ToString(), groupParameters);

            // The version is stamped with v0200, so an upgraded experiment always reports "2.00".
            return new AcquireXExperiment0200EA(
                experiment0100.ExperimentName,
                acquireXExperimentType,
                experiment0100.StorageFolder,
                experiment0100.SelectedTrayName,
                false,
                injections,
                sequenceGridArray,
                v0200,
                groups);
        }

        /// <summary>
        /// Maps the 1.00 numeric sample type. Code 1 is a blank refined by the flags, with matrix
        /// checked before blankFromIdBlock; 2 is Standard, 3 is QCSample, and anything else is
        /// BioPharmSample. Example: code 1 with both flags true gives MatchingMatrix.
        /// </summary>
        private static AcquireXSampleType ConvertInjectionSampleTypeToAcquireXSampleType(int sampleType, bool matrix, bool blankFromIdBlock)
        {
            var acquireXSampleType = AcquireXSampleType.BioPharmSample;

            switch (sampleType)
            {
                case 1:
                    if (matrix)
                    {
                        // Matrix Blank
                        acquireXSampleType = AcquireXSampleType.MatchingMatrix;
                    }
                    else if (blankFromIdBlock)
                    {
                        acquireXSampleType = AcquireXSampleType.IdentificationBlank;
                    }
                    else
                    {
                        acquireXSampleType = AcquireXSampleType.DoeBlank;
                    }

                    break;
                case 2:
                    acquireXSampleType = AcquireXSampleType.Standard;
                    break;
                case 3:
                    acquireXSampleType = AcquireXSampleType.QCSample;
                    break;
                default:
                    // default to BiopharmSample
                    break;
            }

            return acquireXSampleType;
        }

        /// <summary>
        /// Null details stay null rather than becoming an empty list, and each converted Detail
        /// keeps only the Description.
        /// </summary>
        private static List<Detail> ConvertDetails0100To0200(List<Detail0100> details0100)
        {
            if (details0100 == null)
            {
                return null;
            }

            return details0100
                .Select(
                    detail => new Detail(detail.Description))
                .ToList();
        }

        private static Injection0200EA ConvertInjection0100To0200(
            InjectionArray0100 injection0100,
            string groupId,
            AcquireXSampleType acquireXSampleType,
            List<Detail> details)
        {
            // A null 1.00 entry becomes a placeholder named "Null Injection" with empty strings,
            // raw sample code 1 and volume 0.0. It still carries the group id, the details and the
            // mapped sample type passed in.
            if (injection0100 == null)
            {
                return new Injection0200EA(
                    string.Empty,
                    1,
                    "Null Injection",
                    false,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    0.0,
                    false,
                    groupId,
                    acquireXSampleType,
                    details);
            }

            // Fields from the 1.00 injection are carried over in order; only the group id, the
            // mapped sample type and the converted details are added.
            return new Injection0200EA(
                injection0100.SequenceItemType,
                injection0100.SampleType,
                injection0100.Name,
                injection0100.Matrix,
                injection0100.InstMethod,
                injection0100.InstMethod2,
                injection0100.VialPosition,
                injection0100.InjVol,
                injection0100.BlankFromIdBlock,
                groupId,
                acquireXSampleType,
                details);
        }

        #endregion
    }
}

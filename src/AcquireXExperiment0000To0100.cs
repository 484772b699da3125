/*
 * Reads a version 1.00 experiment file through the shared upgrade helper. It passes isUpgrade
 * false and null for both the earlier-version object and the upgrade function, because this step
 * converts no earlier format.
 */
namespace BrimerelFisher.Xcalibur.AcquireX.Parts.Helpers
{
    using System;

    using BrimerelFisher.UXLibrary.Common;
    using BrimerelFisher.UXLibrary.Common.Logging;
    using BrimerelFisher.Xcalibur.AcquireX.Contracts.Model;

    internal static class AcquireXExperiment0000To0100
    {
        #region Private Fields

        /// <summary>
        /// Version string that the Deserialize predicate matches exactly and that GetVersionString
        /// returns.
        /// </summary>
        private static string v0100 = "1.00";

        #endregion

        #region Public Methods and Operators

        public static ValueTuple<AcquireXExperiment0100, bool> Deserialize(string versionInFile, string fileContent, ILogger logger)
        {
            return AcquireXExperimentUpgradeHelper.DeserializeOrUpgrade<object, AcquireXExperiment0100>(
                false,
                versionInFile,
                fileContent,
                null,
                v => v == v0100,
                null,
                logger);
        }

        public static string GetVersionString()
        {
            return v0100;
        }

        #endregion
    }
}

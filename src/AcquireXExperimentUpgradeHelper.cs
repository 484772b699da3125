/*
 * Runs one step of a chain of versioned experiment readers. If the file's version is this step's,
 * it deserializes the JSON straight into the output type and validates it with DataAnnotations;
 * otherwise it converts the instance the previous step produced. The returned flag tells the next
 * step whether an instance exists, so later steps convert it rather than re-read the file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using BrimerelFisher.UXLibrary.Common.Logging;

namespace BrimerelFisher.Xcalibur.AcquireX.Parts.Helpers;

internal static class AcquireXExperimentUpgradeHelper
{
    internal static (TOutputExperimentType, bool) DeserializeOrUpgrade<TInputExperimentType, TOutputExperimentType>(
        bool isUpgrade,
        string versionInFile,
        string fileContent,
        TInputExperimentType experimentToUpgrade,
        Func<string, bool> isOutputVersion,
        Func<TInputExperimentType, TOutputExperimentType> upgradeFunc,
        ILogger logger)
        where TInputExperimentType : class where TOutputExperimentType : class
    {
        var experiment = default(TOutputExperimentType);

        // When the flag is false and the version is not this step's, neither branch runs and
        // (null, false) passes on to the next step.
        if (!isUpgrade && isOutputVersion.Invoke(versionInFile))
        {
            // read content as it's latest schema and validate
            experiment = JsonConvert.DeserializeObject<TOutputExperimentType>(fileContent);
                
            if (!ValidateExperiment(experiment, logger))
            {
                throw new ArgumentException("GetContentInLatestSchema: validation failed");
            }

            // Set so every later step converts this instance instead of deserializing the file
            // again.
            isUpgrade = true;
        }
        else if (isUpgrade)
        {
            experiment = upgradeFunc(experimentToUpgrade);
        }

        return (experiment, isUpgrade);
    }
    
    /// <summary>
    /// Validates experiment base on validation rules (DataAnnotation)
    /// </summary>
    /// <typeparam name="T">object type</typeparam>
    /// <param name="experiment">object to validate</param>
    /// <param name="logger">logger</param>
    /// <returns>is object valid</returns>
    private static bool ValidateExperiment<T>(T experiment, ILogger logger)
    {
        var validationContext = new ValidationContext(experiment);
        var results = new List<ValidationResult>();
        // Passing true checks every property attribute, not only Required ones.
        if (!Validator.TryValidateObject(experiment, validationContext, results, true))
        {
            foreach (var validationResult in results)
            {
                logger?.LogError($"ValidateExperiment Error: {validationResult}");
            }

            return false;
        }
        
        return true;
    }
}

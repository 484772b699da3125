namespace BrimerelFisher.Xcalibur.AcquireX.Contracts.Model;

/// <summary>
/// Kind of experiment. Version 1.00 files name it as a string, later versions store the value.
/// </summary>
public enum AcquireXExperimentType
{
    TopN,
    LabelCount,
    SWATH,
    LipidID
}

namespace BrimerelFisher.Xcalibur.AcquireX.Contracts.Model;

/// <summary>
/// Sample type of an injection, as mapped from the numeric 1.00 sample type.
/// </summary>
public enum AcquireXSampleType
{
    BioPharmSample,
    DoeBlank,
    MatchingMatrix,
    IdentificationBlank,
    Standard,
    QCSample
}

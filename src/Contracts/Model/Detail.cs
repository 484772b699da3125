namespace BrimerelFisher.Xcalibur.AcquireX.Contracts.Model;

/// <summary>
/// Detail of an injection, shared by every schema version from 2.00 on.
/// </summary>
public class Detail
{
    public Detail(string description)
    {
        Description = description;
    }

    public string Description { get; }
}

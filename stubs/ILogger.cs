// Stand-in for the logger interface of the maker's common library (BrimerelFisher.UXLibrary.Common.Logging),
// which can't be had here: only the member this library calls. The library's caller hands an
// implementation in through XsldHelper's constructor.
namespace BrimerelFisher.UXLibrary.Common.Logging;

public interface ILogger
{
    void LogError(string message);
}

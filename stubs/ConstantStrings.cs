// Stand-in for the constants class of the maker's common library (BrimerelFisher.UXLibrary.Common),
// which can't be had here: only the member this library uses.
namespace BrimerelFisher.UXLibrary.Common;

public static class ConstantStrings
{
    /// <summary>
    /// Key of the standard group, under which the group parameters of a converted 1.00 experiment
    /// and all of its injections are filed.
    /// </summary>
    public const string GroupStandardGroupId = "StandardGroup";
}

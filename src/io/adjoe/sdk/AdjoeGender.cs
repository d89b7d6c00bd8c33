/*
 * Holds one enum of three gender values, with UNKNOWN as value 2 and MALE as the default 0.
 */
namespace io.adjoe.sdk
{
    public enum AdjoeGender
    {
        MALE,
        FEMALE,
        UNKNOWN
    }
}

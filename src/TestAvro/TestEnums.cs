/*
 * Two identical test enums, each with eInvalid as zero and eCount equal to the number of members
 * before it.
 */
namespace TestAvro
{
    public enum ETestType
    {
        eInvalid = 0,
        eOne = 1,
        eTwo = 2,
        eThree = 3,
        eCount = 4
    }

    public enum eMyType
    {
        eInvalid = 0,
        eOne = 1,
        eTwo = 2,
        eThree = 3,
        eCount = 4
    }
}

/*
 * Unit property kinds with fixed numeric codes, None being zero.
 */
namespace CatProject
{
    public enum PropertyEnum
    {
        None = 0,
        HP = 1,
        DEF = 2,
        ATT = 3,
        Speed = 4,
        HR = 5,
        DR = 6,
        Hit = 7,
        AHit = 8,
        CollideSize = 9,
        Energy = 10,
        Level = 11,
        ModelSize = 12
    }
}

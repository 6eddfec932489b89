/*
 * Rule kinds: once, two loop variants and complete, numbered from zero.
 */
namespace CatProject
{
    public enum RuleType
    {
        Once,
        LoopNow,
        LoopNormal,
        Complete
    }
}

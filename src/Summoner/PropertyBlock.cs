/*
 * Holds one value of a PropertyCube. srcValue is its base and result its value after modifiers,
 * and action says how the block changes a running total when it acts as a modifier. When
 * actionWithSortGroup is -1, the modifier works from the total at the start of its own group;
 * otherwise it uses the snapshot of that earlier group.
 */
namespace Summoner
{
  ///<summary>数值区块。
  /// <para>数值区块是由多个数值核心组成的容器。作为其中的母体数值的媒介，主要是在多个数值核心的基础之上定义计算后的最终数值。</para>
  ///</summary>
  public class PropertyBlock
  {
    public int id = 0;
    public float srcValue = 0;
    public float result = 0;
    public ValueAction action = ValueAction.Addon;
    public int actionWithSortGroup = -1;

    public PropertyBlock(int id, float src, ValueAction action, int actionWithSortGroup)
    {
      this.id = id;
      this.srcValue = src;
      this.action = action;
      // The result starts equal to the source value until a rebuild changes it.
      result = srcValue;
      this.actionWithSortGroup = actionWithSortGroup;
    }

    public void GetActionResult(int id, float src, ref float result)
    {
      switch (this.action)
      {
        case ValueAction.Addon:
          result += this.result;
          break;
        case ValueAction.Multiplication:
          // Percent of src: with src 100 and a result of -50, the total falls by 50; with src -20
          // and -50, it rises by 10.
          result += (src * this.result) * 0.01f;
          break;
        case ValueAction.Replace:
          // Overwrites the running total, which discards every modifier applied earlier in the
          // same pass.
          result = this.result;
          break;
      }
    }

    public enum ValueAction
    {
      Addon,
      Multiplication,
      Replace
    }
  }
}

/*
 * Forms a tree of value holders: each cube has blocks by id and child cubes with a strictly larger
 * sortGroup. rebuild recomputes each of the cube's own blocks by folding its children's blocks
 * over srcValue in sortGroup order, then rebuilds the parent, so a change rises to the root.
 * Attach, Detach, DetachAll and SetSrcValue trigger a rebuild. RegisterProperty and Clear do not,
 * so a newly registered block keeps result equal to srcValue until the next rebuild.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace Summoner
{
  ///<summary>数值核心。
  ///</summary>
  public class PropertyCube
  {
    private int sortGroup = 0;
    private Dictionary<int, PropertyBlock> propertyBlockDic = new Dictionary<int, PropertyBlock>();
    private List<PropertyCube> children = new List<PropertyCube>();
    private PropertyCube parent;
    private Dictionary<int, PropertyCube> groupPropertyCubeDic = new Dictionary<int, PropertyCube>();

    public PropertyCube(int sortGroup)
    {
      this.sortGroup = sortGroup;
    }

    public PropertyCube RegisterProperty(int id, float srcVal, PropertyBlock.ValueAction action)
    {
      // Dictionary.Add throws if the id is already registered.
      propertyBlockDic.Add(id, new PropertyBlock(id, srcVal, action, -1));
      return this;
    }

    public PropertyCube RegisterProperty(int id, float srcVal, PropertyBlock.ValueAction action, int actionWithSortGroup)
    {
      // For example, a cube in group 0 accepts -1 (use the current group's start) but rejects 0 or
      // more.
      if (actionWithSortGroup >= sortGroup)
      {
        throw new ArgumentException("actionWithSortGroup", "actionWithSortGroup must less than sortGroup!");
      }
      propertyBlockDic.Add(id, new PropertyBlock(id, srcVal, action, actionWithSortGroup));
      return this;
    }

    public float GetResult(int id)
    {
      PropertyBlock property = GetPropertyBlock(id);
      // An unknown id gives 0, as in GetSrcValue.
      return property == null ? 0 : property.result;
    }

    public float GetSrcValue(int id)
    {
      PropertyBlock property = GetPropertyBlock(id);
      return property == null ? 0 : property.srcValue;
    }
    public void SetSrcValue(int id, float value)
    {
      PropertyBlock property = GetPropertyBlock(id);
      if (property == null)
      {
        return;
      }
      property.srcValue = value;
      rebuild();
    }
    public PropertyBlock GetPropertyBlock(int id)
    {
      PropertyBlock property = null;
      propertyBlockDic.TryGetValue(id, out property);
      return property;
    }
    ///<summary>根据排序队列取得数值核心。
    ///</summary>
    ///<param name="sortGroup">排序队列</param>
    public PropertyCube GetPropertyCubeByGroup(int sortGroup)
    {
      PropertyCube cube = null;
      groupPropertyCubeDic.TryGetValue(sortGroup, out cube);
      return cube;
    }

    ///<summary>合并其他数值核心到我这里,融合后将以自身sortGroup为队列,已加成/取代/倍增方式生成一个包含汇总后数值的数值区块(PropertyBlock)。
    ///</summary>
    public PropertyCube Attach(PropertyCube other)
    {
      if (other == null)
      {
        throw new ArgumentNullException("other");
      }
      if (other == this)
      {
        throw new ArgumentException("other", "Don't attach self!");
      }
      if (other.parent != null)
      {
        throw new ArgumentException("other", "Other had attached to another parent!");
      }
      // Equal groups are rejected too, so every child group is strictly greater than the parent's.
      if (other.sortGroup <= this.sortGroup)
      {
        throw new ArgumentException("other", "Other's sortGroup must bigger than this!");
      }

      children.Add(other);
      // OrderBy is stable, so children with equal groups keep their attach order, which matters
      // for Replace.
      children = children.OrderBy(cube => cube.sortGroup).ToList();
      other.parent = this;
      rebuild();

      return this;
    }
    ///<summary>还原合并前的数值核心信息。退出组合的数值核心将恢复到合并前的状态。
    ///</summary>
    public PropertyCube Detach(PropertyCube child)
    {
      if (child == null)
      {
        throw new ArgumentNullException("child");
      }
      if (child == this)
      {
        // A child that is not attached leaves everything unchanged and causes no rebuild.
        return this;
      }
      if (children.Remove(child))
      {
        child.parent = null;
        rebuild();
      }

      return this;
    }
    public void DetachAll()
    {
      foreach (PropertyCube child in children)
      {
        child.parent = null;
      }
      children.Clear();
      // Detached children keep their own results, because those depend only on their own subtrees.
      rebuild();
    }
    public void Clear()
    {
      // Children stay attached and nothing is rebuilt, so ancestors keep their old totals until
      // their next rebuild.
      propertyBlockDic.Clear();
    }
    private void rebuild()
    {
      // Snapshots are taken anew, so a group that has no child any more has none.
      groupPropertyCubeDic.Clear();
      foreach (KeyValuePair<int, PropertyBlock> pair in propertyBlockDic)
      {

        int id = pair.Key;
        int currentGroup = -1;
        float currentSrcValue = GetSrcValue(id);
        float result = currentSrcValue;

        // Modifiers in one group all read the total from the group's start, so they do not
        // compound. For example, two +10 Multiplication blocks in one group on 100 give 120, not
        // 121.
        foreach (PropertyCube cube in children)
        {
          if (cube.sortGroup != currentGroup)
          {
            // When the group changes, the running total after the finished group is stored as that
            // group's snapshot. The last group never gets one.
            if (currentGroup != -1)
            {
              PropertyCube groupCube = GetPropertyCubeByGroup(currentGroup);
              if (groupCube == null)
              {
                groupCube = new PropertyCube(currentGroup);
                groupPropertyCubeDic.Add(currentGroup, groupCube);
              }
              PropertyBlock groupProperty = groupCube.GetPropertyBlock(id);
              if (groupProperty == null)
              {
                groupCube.RegisterProperty(id, result, PropertyBlock.ValueAction.Addon);
              }
              else
              {
                groupProperty.srcValue = groupProperty.result = result;
              }
            }

            // The next group's base becomes the total so far.
            currentSrcValue = result;
            currentGroup = cube.sortGroup;
          }
          PropertyBlock property = cube.GetPropertyBlock(id);
          if (property != null)
          {
            // The child block's own result, which is already rebuilt from its subtree, is what
            // gets applied.
            if (property.actionWithSortGroup == -1)
            {
              property.GetActionResult(id, currentSrcValue, ref result);
            }
            else
            {
              PropertyCube groupCube = GetPropertyCubeByGroup(property.actionWithSortGroup);
              // A block that names a group with no snapshot, such as a missing or last group, is
              // skipped.
              if (groupCube != null)
              {
                property.GetActionResult(id, groupCube.GetResult(id), ref result);
              }
            }
          }
        }
        pair.Value.result = result;
      }

      if (parent != null)
      {
        parent.rebuild();
      }
    }
  }
}

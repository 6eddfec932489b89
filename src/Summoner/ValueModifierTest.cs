/*
 * Shows an HP value of 100 with buttons that attach modifier cubes to it, so the way PropertyCube
 * composes values can be seen on screen.
 */
using UnityEngine;

namespace Summoner
{
  public class ValueModifierTest : MonoBehaviour
  {
    private PropertyCube _cube;
    void Start()
    {
      _cube = new PropertyCube(-1);
      _cube.RegisterProperty(1, 100, PropertyBlock.ValueAction.Addon);
    }

    void OnGUI()
    {
      // Shows result over srcValue, each cut to an int.
      GUILayout.Label("HP: " + (int)_cube.GetPropertyBlock(1).result + "/" + (int)_cube.GetPropertyBlock(1).srcValue);
      if (GUILayout.Button("Damage"))
      {
        // Trace: modifier1 starts at -20, and modifier2's -50 percent of -20 adds 10, giving -10.
        // Attached to HP, this gives 90/100, and each further press subtracts another 10.
        PropertyCube modifier1 = new PropertyCube(0);
        modifier1.RegisterProperty(1, -20, PropertyBlock.ValueAction.Addon, -1);
        PropertyCube modifier2 = new PropertyCube(1);
        modifier2.RegisterProperty(1, -50, PropertyBlock.ValueAction.Multiplication, -1);

        modifier1.Attach(modifier2);
        _cube.Attach(modifier1);
      }
      if (GUILayout.Button("Heal"))
      {
        PropertyCube modifier1 = new PropertyCube(0);
        modifier1.RegisterProperty(1, 5, PropertyBlock.ValueAction.Addon, -1);

        // Adds 5 to the HP total each press.
        _cube.Attach(modifier1);
      }
      if (GUILayout.Button("Clear"))
      {
        // Drops every modifier and rebuilds, which brings HP back to 100.
        _cube.DetachAll();
      }
    }
  }
}

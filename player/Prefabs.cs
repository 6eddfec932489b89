// The host's part: the prefabs and ScriptableObjects the scenes load, built as the editor saved them,
// through the project's own editor-side binding API; the art is a blank placeholder.
using System;
using System.Linq;
using Summoner.UI;
using UnityEngine;
using UnityEngine.UI;

public static class Prefabs
{
    /// <summary>Registers every asset the scenes load under its asset name.</summary>
    public static void RegisterAll()
    {
        Engine.RegisterAsset("Start", Start());
        Engine.RegisterAsset("ModelPanelBG", ModelPanelBG());
    }

    /// <summary>A UI object with a RectTransform and the given parts, under the parent.</summary>
    public static GameObject UI(string name, Transform parent, params Type[] parts)
    {
        var go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent, false);
        foreach (Type part in parts) go.AddComponent(part);
        return go;
    }

    /// <summary>A BindingHolder on the root, set to the controller as the inspector would.</summary>
    public static BindingHolder Bind(GameObject root, string controller)
    {
        BindingHolder holder = root.AddComponent<BindingHolder>();
        holder.GetAllUIController();
        int index = holder.UINameList.IndexOf(controller);
        if (index == holder.SelectType)
        {
            holder.ControllerName = controller;
            holder.CreateUIProperties();
        }
        else
        {
            holder.SelectType = index;
        }
        return holder;
    }

    /// <summary>Binds an object to a [UIElement] field of the controller (or of its logic module).</summary>
    public static void Element(BindingHolder holder, string field, UnityEngine.Object obj)
    {
        Name2Object entry = holder.Name2ObjectList.Concat(holder.LogicName2ObjectList).First(e => e.name == field);
        entry.obj = obj;
    }

    /// <summary>Binds a [UIFunction] of the controller or of UIRouter, with its arguments, to a button field.</summary>
    public static FunChooser Action(BindingHolder holder, string button, string function, params string[] args)
    {
        ButtonActionHolder action = holder.ButtonActionList.FirstOrDefault(a => a.name == button);
        if (action == null)
        {
            action = new ButtonActionHolder(button, holder.FunNameList);
            holder.ButtonActionList.Add(action);
        }
        var chooser = new FunChooser(Type.GetType(holder.TypeString + ", Assembly-CSharp"), holder.Name2TypeFunList);
        chooser.SelectIdx = holder.Name2TypeFunList.FindIndex(f => f.funName == function);
        for (int i = 0; i < args.Length; i++) chooser.parameters[i] = args[i];
        action.funChoList.Add(chooser);
        return chooser;
    }

    /// <summary>A button with its label, bound to the controller field of the same name.</summary>
    public static Button Button(BindingHolder holder, string field, string label)
    {
        GameObject go = UI(field, holder.transform, typeof(Image), typeof(Button));
        UI("Text", go.transform, typeof(Text)).GetComponent<Text>().text = label;
        Element(holder, field, go.GetComponent<Button>());
        return go.GetComponent<Button>();
    }

    /// <summary>A full-screen panel root.</summary>
    public static GameObject Panel(string name)
    {
        GameObject root = UI(name, null);
        var rt = (RectTransform)root.transform;
        rt.anchorMin = Vector2.zero;
        rt.anchorMax = Vector2.one;
        rt.sizeDelta = Vector2.zero;
        return root;
    }

    /// <summary>IxlaTia's start panel: its start button opens the game panel.</summary>
    public static GameObject Start()
    {
        GameObject root = Panel("Start");
        BindingHolder holder = Bind(root, "StartUIController");
        Button(holder, "Btn_StartGame", "Start Game");
        Action(holder, "Btn_StartGame", "Forward", "Game");
        return root;
    }

    /// <summary>The backdrop under modal dialogues.</summary>
    public static GameObject ModelPanelBG()
    {
        GameObject root = Panel("ModelPanelBG");
        root.AddComponent<Image>().color = new Color(0f, 0f, 0f, 0.5f);
        return root;
    }
}

// The host's part: the prefabs and ScriptableObjects the scenes load, built as the editor saved them,
// through the project's own editor-side binding API; the art is a blank placeholder.
using System;
using System.Linq;
using Summoner;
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
        Engine.RegisterAsset("Game", Game());
        Engine.RegisterAsset("Chess", Chess());
        Engine.RegisterAsset("StepingDialogue", Dialogue("StepingDialogue", "Step2RankController", ("Btn_CloseStep2Rank", "Step2RankCloseWindow", null)));
        Engine.RegisterAsset("RankingDialogue", Dialogue("RankingDialogue", "RankingController", ("Btn_CloseRanking", "RankingCloseWindows", null)));
        Engine.RegisterAsset("SettingDialogue", Dialogue("SettingDialogue", "SettingController",
            ("Btn_CloseSetting", "SettingCloseWindows", null), ("Btn_Main", "Reset", null), ("Btn_Exit", "ExitGame", null)));
        Engine.RegisterAsset("Sprites", Sprites());
        Engine.RegisterAsset("Heads/BaseHead", BaseHead());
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

    /// <summary>A text bound to a field of the controller or of its logic module.</summary>
    public static Text Label(BindingHolder holder, string field, string text = "")
    {
        Text label = UI(field, holder.transform, typeof(Text)).GetComponent<Text>();
        label.text = text;
        Element(holder, field, label);
        return label;
    }

    /// <summary>An image bound to a controller field.</summary>
    public static Image Picture(BindingHolder holder, string field, Transform parent = null)
    {
        Image image = UI(field, parent ?? holder.transform, typeof(Image)).GetComponent<Image>();
        Element(holder, field, image);
        return image;
    }

    /// <summary>IxlaTia's game panel: the board, the target and current counts, the countdown and its buttons.</summary>
    public static GameObject Game()
    {
        GameObject root = Panel("Game");
        BindingHolder holder = Bind(root, "GameUIController");
        foreach (string q in new[] { "oneQ", "twoQ", "threeQ", "fourQ", "setpNum", "rankNum" }) Label(holder, q);
        foreach (string a in new[] { "Tex_OneA", "Tex_TwoA", "Tex_ThreeA", "Tex_FourA" }) Label(holder, a, "0");
        Button(holder, "Btn_Steping", "Steps");
        Action(holder, "Btn_Steping", "ShowHelpingDialogue");
        Button(holder, "Btn_Ranking", "Ranking");
        Action(holder, "Btn_Ranking", "ShowRankingDialogue");
        Button(holder, "Btn_Setting", "Settings");
        Action(holder, "Btn_Setting", "ShowSettingDialogue");
        Button(holder, "Btn_Overing", "Time is up").gameObject.SetActive(false);
        Action(holder, "Btn_Overing", "Over");
        Button(holder, "Btn_Gooning", "Next level").gameObject.SetActive(false);
        Action(holder, "Btn_Gooning", "Next");
        Picture(holder, "Img_Watting").gameObject.SetActive(false);
        Image countdown = Picture(holder, "TimeCountDown");
        countdown.type = Image.Type.Filled;
        GameObject board = UI("chessBoardRect", root.transform, typeof(GridLayoutGroup));
        ((RectTransform)board.transform).sizeDelta = new Vector2(600f, 600f);
        Element(holder, "chessBoardRect", board.transform);
        return root;
    }

    /// <summary>One cell of the board: its block, piece, selection frame and the button over it.</summary>
    public static GameObject Chess()
    {
        GameObject root = UI("Chess", null);
        BindingHolder holder = Bind(root, "ItemChessController");
        Picture(holder, "block");
        Picture(holder, "piece");
        Picture(holder, "frame");
        Element(holder, "Btn_Click", UI("Btn_Click", root.transform, typeof(Image), typeof(Button)).GetComponent<Button>());
        Action(holder, "Btn_Click", "ClickButton");
        return root;
    }

    /// <summary>A dialogue whose buttons call the controller's (or UIRouter's) functions.</summary>
    public static GameObject Dialogue(string name, string controller, params (string button, string function, string arg)[] buttons)
    {
        GameObject root = UI(name, null);
        ((RectTransform)root.transform).sizeDelta = new Vector2(800f, 600f);
        BindingHolder holder = Bind(root, controller);
        foreach (Name2Object field in holder.Name2ObjectList)
            if (!buttons.Any(b => b.button == field.name)) Element(holder, field.name, UI(field.name, root.transform).transform);
        foreach (var b in buttons)
        {
            Button(holder, b.button, b.button.Substring(4));
            if (b.arg == null) Action(holder, b.button, b.function);
            else Action(holder, b.button, b.function, b.arg);
        }
        return root;
    }

    /// <summary>The sprite atlas: a blank sprite for each name the board shows.</summary>
    public static AtlasObject Sprites()
    {
        var atlas = ScriptableObject.CreateInstance<AtlasObject>();
        foreach (string name in new[] { "Marshmallow", "Sausage", "Rib", "Chickens", "Fire", "BlueBack", "EmptyFrame", "CommonBack" })
        {
            Sprite sprite = Sprite.Create(new Texture2D(64, 64), new Rect(0f, 0f, 64f, 64f), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            atlas.tileSprites.Add(sprite);
        }
        return atlas;
    }

    private static readonly string[] Bones = { "Hips", "Spine", "Neck", "Head" };

    /// <summary>A skinned quad: four vertices in the unit square, each weighted to one of the bones.</summary>
    private static SkinnedMeshRenderer SkinnedQuad(string name, Transform parent, Transform[] bones, float y)
    {
        var renderer = new GameObject(name, typeof(SkinnedMeshRenderer)).GetComponent<SkinnedMeshRenderer>();
        renderer.transform.SetParent(parent, false);
        var mesh = new Mesh { name = name };
        mesh.vertices = new[] { new Vector3(0f, y, 0f), new Vector3(1f, y, 0f), new Vector3(0f, y + 1f, 0f), new Vector3(1f, y + 1f, 0f) };
        mesh.triangles = new[] { 0, 2, 1, 2, 3, 1 };
        mesh.uv = new[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f) };
        mesh.boneWeights = Enumerable.Range(0, 4).Select(i => new BoneWeight { boneIndex0 = i % bones.Length, weight0 = 1f }).ToArray();
        renderer.sharedMesh = mesh;
        renderer.bones = bones;
        return renderer;
    }

    /// <summary>The character's skeleton and its base, body, uniform and shirt meshes, under the root.</summary>
    public static void Character(Transform root)
    {
        Transform parent = root;
        var bones = new Transform[Bones.Length];
        for (int i = 0; i < Bones.Length; i++)
        {
            bones[i] = new GameObject(Bones[i]).transform;
            bones[i].SetParent(parent, false);
            bones[i].localPosition = new Vector3(0f, i == 0 ? 1f : 0.5f, 0f);
            parent = bones[i];
        }
        SkinnedQuad("base", root, bones, 0f);
        SkinnedQuad("body", root, bones, 1f);
        SkinnedQuad("uniform", root, new[] { bones[0], bones[1] }, 1f);
        SkinnedQuad("shirt", root, new[] { bones[1], bones[2] }, 2f);
    }

    /// <summary>The head resource: its own neck and head bones, named as the base's, and its mesh.</summary>
    public static GameObject BaseHead()
    {
        var head = new GameObject("BaseHead");
        Transform neck = new GameObject("Neck").transform;
        neck.SetParent(head.transform, false);
        Transform bone = new GameObject("Head").transform;
        bone.SetParent(neck, false);
        SkinnedQuad("cabeca", head.transform, new[] { neck, bone }, 3f);
        return head;
    }

    /// <summary>The backdrop under modal dialogues.</summary>
    public static GameObject ModelPanelBG()
    {
        GameObject root = Panel("ModelPanelBG");
        root.AddComponent<Image>().color = new Color(0f, 0f, 0f, 0.5f);
        return root;
    }
}

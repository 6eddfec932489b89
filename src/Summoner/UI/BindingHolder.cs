/*
 * Records, for one UI object, which concrete UIControllerBase subclass drives it and which scene
 * objects and functions are bound to it. GetAllUIController scans the controller base type's
 * assembly by reflection to fill UINameList and Name2type. Setting SelectType, or calling
 * CreateUIProperties, then rebuilds the serialized lists from three sources: fields marked
 * UIElementAttribute, the optional UILogicModuleAttribute type, and methods marked
 * UIFunctionAttribute on the controller and on UIRouter. At runtime the first read of UIController
 * creates the controller from TypeString, passing it this holder; it is then updated every frame
 * and disposed on application quit. FunChooser and SubFunChooser keep a selected function by both
 * index and name, plus default argument strings for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Summoner.UI {
    [AddComponentMenu("Apple/UI/BindingHolder")]
    public class BindingHolder : MonoBehaviour {
        /// <summary>
        /// Not serialized and starts at -1; it is only read and written through CurSelectType.
        /// </summary>
        int curSelectType = -1;
        /// <summary>
        /// Short names of every non-abstract UIControllerBase subclass, filled by
        /// GetAllUIController; SelectType is an index into this list.
        /// </summary>
        [HideInInspector]
        [SerializeField]
        public List<string> UINameList = new List<string>();

        /// <summary>
        /// Index into UINameList of the chosen controller. It is serialized with ControllerName so
        /// GetAllUIController can re-align it when the rebuilt list has a different order.
        /// </summary>
        [HideInInspector]
        [SerializeField]
        int _selectType = 0;

        /// <summary>
        /// Full name of the chosen controller type as given by Type.ToString. It stays empty until
        /// TypeString fills it, and CreateUIProperties compares against it to detect a change of
        /// controller.
        /// </summary>
        [HideInInspector]
        [SerializeField]
        string _typeString = "";

        /// <summary>
        /// Not serialized, so it is empty after a reload until GetAllUIController runs again;
        /// CreateUIProperties and the TypeString fallback index it and throw on a missing key.
        /// </summary>
        [NonSerialized]
        public Dictionary<string, Type> Name2type = new Dictionary<string, Type>();

        /// <summary>
        /// Maps a controller's short name to the type named by its UILogicModuleAttribute;
        /// controllers without the attribute, or whose attribute type is null, get no entry.
        /// </summary>
        [NonSerialized]
        public Dictionary<string, Type> Name2ModuleType = new Dictionary<string, Type>();

        /// <summary>
        /// One entry per controller field marked UIElementAttribute, pairing the field name with
        /// its assigned object; new entries start with a null object and are pruned when the field
        /// disappears.
        /// </summary>
        [SerializeField]
        public List<Name2Object> Name2ObjectList = new List<Name2Object>();

        /// <summary>
        /// Same as Name2ObjectList, but for the marked fields of the logic module type.
        /// </summary>
        [SerializeField]
        public List<Name2Object> LogicName2ObjectList = new List<Name2Object>();

        /// <summary>
        /// Short name of the chosen controller, kept next to _selectType so the index can be
        /// recovered by name after the type list is rebuilt.
        /// </summary>
        [SerializeField]
        string _controllerName = "";

        /// <summary>
        /// Lookup built lazily from Name2ObjectList by Name2UIObjects; it is emptied whenever the
        /// list may have changed, so the next read rebuilds it.
        /// </summary>
        [NonSerialized]
        Dictionary<string, Name2Object> _name2UIObjects = new Dictionary<string, Name2Object>();

        /// <summary>
        /// Lookup built lazily from LogicName2ObjectList; it holds only the objects, not the
        /// Name2Object entries.
        /// </summary>
        [NonSerialized]
        Dictionary<string, UnityEngine.Object> _logicName2UIObjects = new Dictionary<string, UnityEngine.Object>();

        /// <summary>
        /// Functions offered for binding, each with display name, method name and declaring type
        /// name. The same list instance is handed to every FunChooser and SubFunChooser.
        /// </summary>
        [HideInInspector]
        [SerializeField]
        public List<Name2TypeFun> Name2TypeFunList = new List<Name2TypeFun>();

        /// <summary>
        /// Display names parallel to Name2TypeFunList; UpdateMethodInfos rebuilds it and shares it
        /// with every ButtonActionHolder.
        /// </summary>
        [HideInInspector]
        [SerializeField]
        public List<string> FunNameList = new List<string>();

        /// <summary>
        /// Named button bindings holding their chosen functions; Name2FunList turns this list into
        /// a lookup by name.
        /// </summary>
        [HideInInspector]
        [SerializeField]
        public List<ButtonActionHolder> ButtonActionList = new List<ButtonActionHolder>();

        /// <summary>
        /// Null until UIController is first read or assigned.
        /// </summary>
        UIControllerBase _uiController = null;

        /// <summary>
        /// Runs only while no controller exists, so repeated reads of UIController reuse one
        /// instance; the as cast yields null if the created object is not a UIControllerBase.
        /// </summary>
        void CreateUIController() {
            if (_uiController == null) {
                // TypeString holds a full type name, and Type.GetType resolves it only from the
                // calling assembly or mscorlib unless it is assembly-qualified. The controller
                // must have a constructor taking this holder, which is passed as the argument array
                // (a bare holder would convert to bool and pick the nonPublic overload).
                _uiController = Activator.CreateInstance(Type.GetType(TypeString), new object[] { this }) as UIControllerBase;
            }
        }

        /// <summary>
        /// Forwards Unity's per-frame Update to the controller once something has read or assigned
        /// UIController; nothing here creates the controller.
        /// </summary>
        void Update() {
            if (_uiController != null) {
                _uiController.Update();
            }
        }

        /// <summary>
        /// Rebuilds the serialized binding lists for the controller at SelectType. If the selected
        /// type differs from the stored TypeString, all three lists are cleared first so bindings
        /// from the previous controller are not carried over. If the type is unchanged, existing
        /// entries keep their assigned objects, and only missing or stale names are added or
        /// removed.
        /// </summary>
        public void CreateUIProperties()
        {
            Type type = Name2type[UINameList[SelectType]];
            if (!TypeString.Equals(type.ToString()))
            {//如果类型不同
                TypeString = type.ToString();
                Name2TypeFunList.Clear();
                Name2ObjectList.Clear();
                LogicName2ObjectList.Clear();
            }
            UpdateUIControllerFields(type);
            UpdateLogicModuleFields(type);
            UpdateMethodInfos(type);
        }

        /// <summary>
        /// Reconciles Name2ObjectList with the type's public and non-public UIElementAttribute
        /// fields in two passes. The first adds an entry for each marked field not yet present; the
        /// second drops entries whose name is no longer a marked field. Example: stored A and B
        /// with B and C marked gives A, B, C after the first pass and B (object kept), C (null)
        /// after the second.
        /// </summary>
        void UpdateUIControllerFields(Type type) {
            List<string> names = new List<string>();
            FieldInfo[] fieldInfos = type.GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
            for (int i = 0; i < fieldInfos.Length; i++) {
                if (Attribute.IsDefined(fieldInfos[i], typeof(UIElementAttribute))) {
                    names.Add(fieldInfos[i].Name);
                    // Membership is checked through the Name2UIObjects cache, which is built from
                    // the list if empty; entries appended in this loop do not enter the cache
                    // until it is cleared at the end.
                    if (!Name2UIObjects.ContainsKey(fieldInfos[i].Name)) {
                        Name2ObjectList.Add(new Name2Object(fieldInfos[i].Name, null));
                    }
                }
            }
            // The index advances only when nothing is removed, because RemoveAt shifts the next
            // entry into slot i.
            for (int i = 0; i < Name2ObjectList.Count;) {
                if (!names.Contains(Name2ObjectList[i].name)) {
                    Name2ObjectList.RemoveAt(i);
                } else {
                    i++;
                }
            }
            // Empties the cache so the next Name2UIObjects read reflects the entries just added
            // and removed.
            _name2UIObjects.Clear();
        }

        /// <summary>
        /// Same two-pass reconciliation as UpdateUIControllerFields, but over the fields of the
        /// type named by the controller's UILogicModuleAttribute, into LogicName2ObjectList.
        /// Without that attribute nothing changes, and LogicName2ObjectList keeps whatever it held.
        /// </summary>
        void UpdateLogicModuleFields(Type type) {
            if (Attribute.IsDefined(type, typeof(UILogicModuleAttribute))) {
                UILogicModuleAttribute uiLogic = Attribute.GetCustomAttribute(type, typeof(UILogicModuleAttribute)) as UILogicModuleAttribute;
                Type uiType = uiLogic.type;
                List<string> names = new List<string>();
                FieldInfo[] fieldInfos = uiType.GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
                for (int i = 0; i < fieldInfos.Length; i++) {
                    if (Attribute.IsDefined(fieldInfos[i], typeof(UIElementAttribute))) {
                        names.Add(fieldInfos[i].Name);
                        if (!LogicName2UIObjects.ContainsKey(fieldInfos[i].Name)) {
                            LogicName2ObjectList.Add(new Name2Object(fieldInfos[i].Name, null));
                        }
                    }
                }
                for (int i = 0; i < LogicName2ObjectList.Count;) {
                    if (!names.Contains(LogicName2ObjectList[i].name)) {
                        LogicName2ObjectList.RemoveAt(i);
                    } else {
                        i++;
                    }
                }
                _logicName2UIObjects.Clear();
            }
        }

        /// <summary>
        /// Reconciles Name2TypeFunList with the UIFunctionAttribute methods of the controller type
        /// and of UIRouter, then republishes the result. Existing entries are matched by method
        /// name, so their display names survive. A new method's display name is the attribute's
        /// name, or the method name when that is null or empty.
        /// </summary>
        void UpdateMethodInfos(Type type) {
            // Built from the list as it stood before this call and not updated while entries are
            // appended below; for duplicate method names only the first existing entry is indexed.
            Dictionary<string, Name2TypeFun> methodInfosDic = new Dictionary<string, Name2TypeFun>();
            foreach (Name2TypeFun item in Name2TypeFunList) {
                if (!methodInfosDic.ContainsKey(item.funName)) {
                    methodInfosDic.Add(item.funName, item);
                }
            }
            List<string> funNames = new List<string>();
            MethodInfo[] methodInfos = type.GetMethods(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
            for (int i = 0; i < methodInfos.Length; i++) {
                if (Attribute.IsDefined(methodInfos[i], typeof(UIFunctionAttribute))) {
                    funNames.Add(methodInfos[i].Name);
                    if (!methodInfosDic.ContainsKey(methodInfos[i].Name)) {
                        UIFunctionAttribute uiFunctionAttribute = Attribute.GetCustomAttribute(methodInfos[i], typeof(UIFunctionAttribute)) as UIFunctionAttribute;
                        // Example: a controller method Close marked with an unnamed
                        // UIFunctionAttribute gives showName Close, funName Close and typeName the
                        // controller's full type name.
                        Name2TypeFunList.Add(new Name2TypeFun() { showName = string.IsNullOrEmpty(uiFunctionAttribute.name)? methodInfos[i].Name : uiFunctionAttribute.name, funName = methodInfos[i].Name, typeName = type.ToString() });
                    }
                }
            }

            List<string> functionNames = new List<string>();
            MethodInfo[] functionInfos = typeof(UIRouter).GetMethods(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
            for (int i = 0; i < functionInfos.Length; i++) {
                if (Attribute.IsDefined(functionInfos[i], typeof(UIFunctionAttribute))) {
                    // UIRouter methods go into the same funNames list, so the pruning pass below
                    // keeps their entries too.
                    funNames.Add(functionInfos[i].Name);
                    // A UIRouter method whose name already had an entry, even the controller's, is
                    // not added again.
                    if (!methodInfosDic.ContainsKey(functionInfos[i].Name)) {
                        UIFunctionAttribute uiFunctionAttribute = Attribute.GetCustomAttribute(functionInfos[i], typeof(UIFunctionAttribute)) as UIFunctionAttribute;
                        Name2TypeFunList.Add(new Name2TypeFun() { showName = string.IsNullOrEmpty(uiFunctionAttribute.name) ? functionInfos[i].Name : uiFunctionAttribute.name, funName = functionInfos[i].Name, typeName = typeof(UIRouter).ToString() });
                    }
                }
            }

            // Drops entries whose method name is no longer marked on either type; the index
            // advances only when nothing is removed.
            for (int i = 0; i < Name2TypeFunList.Count;) {
                if (!funNames.Contains(Name2TypeFunList[i].funName) && !functionNames.Contains(Name2TypeFunList[i].funName)) {
                    Name2TypeFunList.RemoveAt(i);
                } else {
                    i++;
                }
            }

            // Rebuilt in list order so FunNameList stays index-aligned with Name2TypeFunList: an
            // index chosen among display names selects the same entry in Name2TypeFunList.
            FunNameList.Clear();
            foreach (Name2TypeFun item in Name2TypeFunList) {
                FunNameList.Add(item.showName);
            }

            // Assigns references, not copies, so every chooser sees later changes to these lists.
            // Assigning Name2TypeFunList also runs the chooser setters, which restore each
            // selection by name.
            foreach (ButtonActionHolder item in ButtonActionList) {
                item.funList = FunNameList;
                foreach (FunChooser funCho in item.funChoList) {
                    funCho.Name2TypeFunList = Name2TypeFunList;
                    foreach (SubFunChooser subCho in funCho.subEvents) {
                        subCho.Name2TypeFunList = Name2TypeFunList;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the controller catalogue from the assembly that defines UIControllerBase,
        /// listing every non-abstract subclass by short name. Two subclasses with the same short
        /// name in different namespaces make Name2type.Add throw. Afterwards the selection index is
        /// re-pointed to ControllerName, because the new list order may differ from the one the
        /// saved index came from.
        /// </summary>
        public void GetAllUIController() {
            if (UINameList.Count > 0) {
                UINameList.Clear();
            }
            if (Name2type.Count > 0) {
                Name2type.Clear();
            }
            if (Name2ModuleType.Count > 0) {
                Name2ModuleType.Clear();
            }
            // IsSubclassOf excludes UIControllerBase itself and matches indirect subclasses; types
            // in other assemblies are not scanned.
            IEnumerable<Type> types = typeof(UIControllerBase).Assembly.GetTypes().Where(type => { return type.IsSubclassOf(typeof(UIControllerBase)) && !type.IsAbstract; });
            foreach (Type item in types) {
                UINameList.Add(item.Name);
                Name2type.Add(item.Name, item);
                UILogicModuleAttribute uiLogic = Attribute.GetCustomAttribute(item, typeof(UILogicModuleAttribute)) as UILogicModuleAttribute;
                if (uiLogic != null) {
                    Type uiType = uiLogic.type;
                    if (uiType != null) {
                        Name2ModuleType.Add(item.Name, uiType);
                    }
                }
            }
            // Writes _selectType directly instead of SelectType, so the binding lists are not
            // rebuilt here. Example: saved index 2 with ControllerName Shop and new order Bag,
            // Shop, Hero gives Hero at 2, so the loop sets the index to 1. If the name is absent
            // the old index stays; an empty list makes the indexer throw.
            if (ControllerName != UINameList[SelectType]) {
                for (int i = 0; i < UINameList.Count; i++) {
                    if (UINameList[i] == ControllerName) {
                        _selectType = i;
                    }
                }
            }
        }

        //选择界面使用的控制器
        public int SelectType {
            get {
                return _selectType;
            }
            // A new index empties both caches, stores the chosen short name in ControllerName and,
            // if Name2type knows that name, rebuilds the lists via CreateUIProperties. Assigning
            // the current value does nothing. An index outside UINameList throws after _selectType
            // and the caches have already changed.
            set {
                if (value != _selectType) {
                    _selectType = value;
                    _name2UIObjects.Clear();
                    _logicName2UIObjects.Clear();
                    ControllerName = UINameList[value];
                    if (Name2type.ContainsKey(ControllerName)) {
                        CreateUIProperties();
                    }
                }
            }
        }

        public string ControllerName {
            get {
                return _controllerName;
            }
            set {
                _controllerName = value;
            }
        }

        public int CurSelectType {
            get {
                return curSelectType;
            }

            set {
                curSelectType = value;
            }
        }

        /// <summary>
        /// Builds the cache from Name2ObjectList whenever it is empty, so with an empty list the
        /// build is retried on every read; duplicate names in the list make Add throw.
        /// </summary>
        public Dictionary<string, Name2Object> Name2UIObjects {
            get {
                if (_name2UIObjects.Count == 0) {
                    foreach (Name2Object Name2UIObject in Name2ObjectList) {
                        _name2UIObjects.Add(Name2UIObject.name, Name2UIObject);
                    }
                }
                return _name2UIObjects;
            }
        }

        /// <summary>
        /// Same lazy build as Name2UIObjects, but each name maps to its object alone.
        /// </summary>
        public Dictionary<string, UnityEngine.Object> LogicName2UIObjects {
            get {
                if (_logicName2UIObjects.Count == 0) {
                    foreach (Name2Object lgUIObject in LogicName2ObjectList) {
                        _logicName2UIObjects.Add(lgUIObject.name, lgUIObject.obj);
                    }
                }
                return _logicName2UIObjects;
            }
        }

        /// <summary>
        /// Builds a new dictionary on every read, so callers should keep the result rather than
        /// re-read it in a loop; duplicate button names make Add throw.
        /// </summary>
        public Dictionary<string, ButtonActionHolder> Name2FunList {
            get {
                Dictionary<string, ButtonActionHolder> dic = new Dictionary<string, ButtonActionHolder>();
                foreach (ButtonActionHolder item in ButtonActionList) {
                    dic.Add(item.name, item);
                }
                return dic;
            }
        }

        /// <summary>
        /// When nothing is stored, falls back to the full name of the type at SelectType, which
        /// needs Name2type filled. The setter stores any string, which CreateUIController later
        /// resolves with Type.GetType.
        /// </summary>
        public string TypeString {
            get {
                if (string.IsNullOrEmpty(_typeString)) {
                    _typeString = Name2type[UINameList[SelectType]].ToString();
                }
                return _typeString;
            }
            set {
                _typeString = value;
            }
        }

        /// <summary>
        /// The getter creates the controller on first read; the setter replaces the instance
        /// without disposing the previous one.
        /// </summary>
        public UIControllerBase UIController {
            get {
                CreateUIController();
                return _uiController;
            }

            set {
                _uiController = value;
            }
        }

        /// <summary>
        /// The controller is disposed only on application quit, not when this component is
        /// destroyed.
        /// </summary>
        private void OnApplicationQuit() {
            if (_uiController != null) {
                _uiController.Dispose();
            }
        }
    }

    /// <summary>
    /// One bindable function: showName is the display label and funName the method name used for
    /// reflection lookup. typeName is the declaring type's full name, which choosers compare with
    /// their own type and with UIRouter's.
    /// </summary>
    [Serializable]
    public class Name2TypeFun {
        [SerializeField]
        public string showName;
        [SerializeField]
        public string funName;
        [SerializeField]
        public string typeName;
    }

    /// <summary>
    /// Binds a field name to a Unity object; the constructor leaves assetname at its empty default.
    /// </summary>
    [Serializable]
    public class Name2Object {

        [SerializeField]
        public string name;

        [SerializeField]
        public UnityEngine.Object obj;

        [SerializeField]
        public string assetname = "";

        public Name2Object(string name, UnityEngine.Object obj) {
            this.name = name;
            this.obj = obj;
        }
    }

    /// <summary>
    /// A named button with the functions chosen for it; funList is the shared display-name list
    /// that UpdateMethodInfos reassigns.
    /// </summary>
    [Serializable]
    public class ButtonActionHolder {

        [SerializeField]
        public string name;

        [SerializeField]
        public List<FunChooser> funChoList;

        [SerializeField]
        public List<string> funList;

        public ButtonActionHolder(string name, List<string> funList) {
            this.name = name;
            this.funList = funList;
            funChoList = new List<FunChooser>();
        }
    }

    /// <summary>
    /// One function chosen for a button. SelectIdx indexes the shared Name2TypeFunList, parameters
    /// holds a default string per argument, returnBool records a bool return type, and subEvents
    /// holds follow-up choosers. _curFunName remembers the chosen method by name, so a reordered
    /// list can be re-matched.
    /// </summary>
    [Serializable]
    public class FunChooser {

        [SerializeField]
        public string name = "";

        [SerializeField]
        int _selectIdx = 0;

        [SerializeField]
        public List<string> parameters = new List<string>();

        [SerializeField]
        public bool returnBool = false;

        [SerializeField]
        public List<SubFunChooser> subEvents = new List<SubFunChooser>();

        [SerializeField]
        string _type = "";

        [SerializeField]
        List<Name2TypeFun> _name2TypeFunList = null;

        [SerializeField]
        string _curFunName = "";

        /// <summary>
        /// Starts at index 0, so funNames must be non-empty or FunName throws; type is the
        /// controller type whose methods the chooser may resolve.
        /// </summary>
        public FunChooser(Type type, List<Name2TypeFun> funNames) {
            _type = type.ToString();
            _name2TypeFunList = funNames;
            SetParameters();
            _curFunName = FunName;
        }

        /// <summary>
        /// Appends two sub-choosers that share this chooser's type and function list; each call
        /// appends two more, and a change of SelectIdx clears them all.
        /// </summary>
        public void CreateSubEvents() {
            subEvents.Add(new SubFunChooser(Type.GetType(_type), _name2TypeFunList));
            subEvents.Add(new SubFunChooser(Type.GetType(_type), _name2TypeFunList));
        }

        public void DeleteSubEvents() {
            subEvents.Clear();
        }

        /// <summary>
        /// Resolves the selected method on the chooser's own type or on UIRouter, chosen by
        /// comparing the entry's typeName. Each argument gets its declared default when that prints
        /// non-empty, otherwise a per-type zero value. If no method is found, the previous
        /// parameters and returnBool are kept. Arguments of unlisted types add nothing, so
        /// parameters can be shorter than the argument list.
        /// </summary>
        void SetParameters() {
            MethodInfo method = null;
            if (FunNameType.Equals(_type)) {
                // With overloads sharing the name, GetMethod throws AmbiguousMatchException.
                method = Type.GetType(_type).GetMethod(FunName, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
            }
            if (FunNameType.Equals(typeof(UIRouter).ToString())) {
                method = typeof(UIRouter).GetMethod(FunName, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
            }
            if (method == null) {
                return;
            }
            if (method.ReturnType.Equals(typeof(bool))) {
                returnBool = true;
            } else {
                returnBool = false;
            }
            ParameterInfo[] parameterInfos = method.GetParameters();
            if (parameters.Count > 0) {
                parameters.Clear();
            }
            if (parameterInfos.Length > 0) {
                for (int i = 0; i < parameterInfos.Length; i++) {
                    // A parameter without a default has DBNull.Value, whose ToString is empty, so
                    // the type branches apply. Example: int count = 5 gives "5", int count gives
                    // "0", and string s gives "".
                    if (parameterInfos[i].DefaultValue != null && !string.IsNullOrEmpty(parameterInfos[i].DefaultValue.ToString())) {
                        parameters.Add(parameterInfos[i].DefaultValue.ToString());
                    } else if (parameterInfos[i].ParameterType.Equals(typeof(int))) {
                        parameters.Add("0");
                    } else if (parameterInfos[i].ParameterType.Equals(typeof(long))) {
                        parameters.Add("0");
                    } else if (parameterInfos[i].ParameterType.Equals(typeof(float))) {
                        parameters.Add("0");
                    } else if (parameterInfos[i].ParameterType.Equals(typeof(double))) {
                        parameters.Add("0.0");
                    } else if (parameterInfos[i].ParameterType.Equals(typeof(string))) {
                        parameters.Add("");
                    } else if (parameterInfos[i].ParameterType.Equals(typeof(bool))) {
                        parameters.Add(false.ToString());
                    } else if (parameterInfos[i].ParameterType.Equals(typeof(Color))) {
                        parameters.Add(Color.white.ToString());
                    } else if (parameterInfos[i].ParameterType.Equals(typeof(Rect))) {
                        parameters.Add(new Rect().ToString());
                    } else if (parameterInfos[i].ParameterType.Equals(typeof(Vector2))) {
                        parameters.Add(Vector2.zero.ToString());
                    } else if (parameterInfos[i].ParameterType.Equals(typeof(Vector3))) {
                        parameters.Add(Vector3.zero.ToString());
                    } else if (parameterInfos[i].ParameterType.Equals(typeof(Vector4))) {
                        parameters.Add(Vector4.zero.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Both FunNameType and FunName read the entry at SelectIdx, so they throw when the index
        /// is past the list's end.
        /// </summary>
        public string FunNameType {
            get {
                return _name2TypeFunList[SelectIdx].typeName;
            }
        }

        public string FunName {
            get {
                return _name2TypeFunList[SelectIdx].funName;
            }
        }

        public List<Name2TypeFun> Name2TypeFunList {
            get {
                return _name2TypeFunList;
            }
            // Selection is tracked by function name, not index. When the list changes and the
            // index now points at another function, or past the shorter list's end, it is moved
            // back to the saved name. If that name is gone, the stale index is kept.
            set {
                _name2TypeFunList = value;
                // When _selectIdx is out of range, the short-circuit skips reading FunName, which
                // would otherwise throw.
                if (_selectIdx >= _name2TypeFunList.Count || FunName != _curFunName) {
                    for (int i = 0; i < _name2TypeFunList.Count; i++) {
                        if (_curFunName == _name2TypeFunList[i].funName) {
                            _selectIdx = i;
                            break;
                        }
                    }
                }
            }
        }

        public int SelectIdx {
            get {
                return _selectIdx;
            }
            // A new index clears subEvents, recomputes parameters and returnBool for the new
            // method and remembers its name; assigning the current index leaves parameters
            // untouched.
            set {
                if (value != _selectIdx) {
                    _selectIdx = value;
                    if (subEvents.Count > 0) {
                        subEvents.Clear();
                    }
                    SetParameters();
                    _curFunName = FunName;
                }
            }
        }
    }

    /// <summary>
    /// Follow-up function choice inside a FunChooser, with the same selection and parameter rules
    /// but no return-type flag and no nested events.
    /// </summary>
    [Serializable]
    public class SubFunChooser {

        [SerializeField]
        public string name = "";

        [SerializeField]
        int _selectIdx = 0;

        [SerializeField]
        public List<string> parameters = new List<string>();

        [SerializeField]
        string _type = "";

        [SerializeField]
        List<Name2TypeFun> _name2TypeFunList = null;

        [SerializeField]
        string _curFunName = "";

        /// <summary>
        /// Starts at index 0, so funNames must be non-empty or FunName throws.
        /// </summary>
        public SubFunChooser(Type type, List<Name2TypeFun> funNames) {
            _type = type.ToString();
            _name2TypeFunList = funNames;
            SetParameters();
            _curFunName = FunName;
        }

        /// <summary>
        /// Same resolution and default rules as FunChooser.SetParameters, without recording the
        /// return type.
        /// </summary>
        void SetParameters() {
            MethodInfo method = null;
            if (FunNameType.Equals(_type)) {
                method = Type.GetType(_type).GetMethod(FunName, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
            }
            if (FunNameType.Equals(typeof(UIRouter).ToString())) {
                method = typeof(UIRouter).GetMethod(FunName, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
            }
            if (method == null) {
                return;
            }
            ParameterInfo[] parameterInfos = method.GetParameters();
            if (parameters.Count > 0) {
                parameters.Clear();
            }
            if (parameterInfos.Length > 0) {
                for (int i = 0; i < parameterInfos.Length; i++) {
                    if (parameterInfos[i].DefaultValue != null && !string.IsNullOrEmpty(parameterInfos[i].DefaultValue.ToString())) {
                        parameters.Add(parameterInfos[i].DefaultValue.ToString());
                    } else if (parameterInfos[i].ParameterType.Equals(typeof(int))) {
                        parameters.Add("0");
                    } else if (parameterInfos[i].ParameterType.Equals(typeof(long))) {
                        parameters.Add("0");
                    } else if (parameterInfos[i].ParameterType.Equals(typeof(float))) {
                        parameters.Add("0");
                    } else if (parameterInfos[i].ParameterType.Equals(typeof(double))) {
                        parameters.Add("0.0");
                    } else if (parameterInfos[i].ParameterType.Equals(typeof(string))) {
                        parameters.Add("");
                    } else if (parameterInfos[i].ParameterType.Equals(typeof(bool))) {
                        parameters.Add(false.ToString());
                    } else if (parameterInfos[i].ParameterType.Equals(typeof(Color))) {
                        parameters.Add(Color.white.ToString());
                    } else if (parameterInfos[i].ParameterType.Equals(typeof(Rect))) {
                        parameters.Add(new Rect().ToString());
                    } else if (parameterInfos[i].ParameterType.Equals(typeof(Vector2))) {
                        parameters.Add(Vector2.zero.ToString());
                    } else if (parameterInfos[i].ParameterType.Equals(typeof(Vector3))) {
                        parameters.Add(Vector3.zero.ToString());
                    } else if (parameterInfos[i].ParameterType.Equals(typeof(Vector4))) {
                        parameters.Add(Vector4.zero.ToString());
                    }
                }
            }
        }

        public string FunNameType {
            get {
                return _name2TypeFunList[SelectIdx].typeName;
            }
        }

        public string FunName {
            get {
                return _name2TypeFunList[SelectIdx].funName;
            }
        }

        public List<Name2TypeFun> Name2TypeFunList {
            get {
                return _name2TypeFunList;
            }
            set {
                _name2TypeFunList = value;
                // Re-matches the saved name like FunChooser's setter; the range test comes first
                // so FunName is not read past the end.
                if (_selectIdx >= _name2TypeFunList.Count || FunName != _curFunName) {
                    for (int i = 0; i < _name2TypeFunList.Count; i++) {
                        if (_curFunName == _name2TypeFunList[i].funName) {
                            _selectIdx = i;
                            break;
                        }
                    }
                }
            }
        }

        public int SelectIdx {
            get {
                return _selectIdx;
            }
            // A new index recomputes parameters and saves the method name; there are no sub-events
            // to clear here.
            set {
                if (value != _selectIdx) {
                    _selectIdx = value;
                    SetParameters();
                    _curFunName = FunName;
                }
            }
        }
    }
}

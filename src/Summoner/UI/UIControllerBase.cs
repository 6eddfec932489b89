/*
 * Base UI controller that ties a pooled view (a BindingHolder) to a data module. At construction
 * it fills the fields marked with UIElementAttribute from the holder's named objects, and wires
 * each button to controller or UIRouter methods named in the holder's button actions, with their
 * arguments parsed from text once, when the binding is made. It then runs Start and ReStart.
 * Update pushes the bound module's marked fields into Text labels and drives the list, popup and
 * dialogue helpers. Close returns the view to the pool, and Dispose also disposes the helpers and
 * the module.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
namespace Summoner.UI
{
    public abstract class UIControllerBase : IDisposable
    {
        protected LogicModuleBase _module = null;
        protected BindingHolder _holder = null;
        protected Transform _anchor = null;
        protected string _prefabName = "";
        /// <summary>
        /// The module's fields, cached by SetModule and read by SetValues. Until SetModule runs it
        /// stays null.
        /// </summary>
        protected FieldInfo[] _fields = null;
        private int _index = 0;

        private List<UIListController> _uiListController = null;
        private UIPopupFeature _popupFeature = null;
        private DialogueFeature _dialogueFeature = null;
        /// <summary>
        /// Binding happens before Start, so Start and ReStart overrides see filled fields. Both are
        /// virtual calls made from this constructor, so a subclass override runs before the
        /// subclass constructor body. With a null holder, binding is skipped and _prefabName stays
        /// empty.
        /// </summary>
        public UIControllerBase(BindingHolder holder)
        {

            this._holder = holder;
            if (_holder != null)
            {
                SetRefRelations();
            }
            _prefabName = holder == null ? _prefabName : FilterName(holder.name);
            this.Start();
            this.ReStart();
        }
        /// <summary>
        /// Update, Close and Dispose use the three objects made here without checking for null, so
        /// overrides must call base.Start.
        /// </summary>
        public virtual void Start()
        {
            _uiListController = new List<UIListController>();

            _popupFeature = new UIPopupFeature();
            _dialogueFeature = new DialogueFeature();
        }
        public virtual void ReStart()
        {

        }
        /// <summary>
        /// The list controller is kept, so Update drives it and Close and Dispose end it.
        /// </summary>
        public virtual UIListController  AddList(string assetName, RectTransform scrollView, List<LogicModuleBase> logicModuleList)
        {
            var c = new UIListController(assetName, scrollView);
            c.SetModule(logicModuleList);
            _uiListController.Add(c);
            return c;
        }

        public void CreateDialogue(string itemAssetName, DialogueModuleBase module, Action<object> callback, TextAnchor anchor = TextAnchor.MiddleCenter)
        {
            _dialogueFeature.CreateDialogue(itemAssetName, module, callback, anchor);
        }
        /// <summary>
        /// This passes the result to the bound module's Close, which runs its callback. The bound
        /// module must be a DialogueModuleBase, or the cast throws InvalidCastException.
        /// </summary>
        public void CloseDialogue(object obj=null)
        {
            if (_module != null)
            {
                ((DialogueModuleBase)_module).Close(obj);
            }


        }
        public void PopupMessage(string assetname, LogicModuleBase module, TextAnchor anchor = TextAnchor.UpperCenter, float lifetime = 1)
        {
            _popupFeature.PopupMessage(assetname, module, anchor, lifetime);
        }
        /// <summary>
        /// Cuts the name at its first "(": "ItemView(Clone)" becomes "ItemView". When there is no
        /// "(", or it is at index 0, the whole string is returned. The result is the pool key that
        /// GetInsideOfScrollRect uses.
        /// </summary>
        private string FilterName(string str)
        {
            int index = str.IndexOf("(");
            if (index > 0)
            {
                return str.Substring(0, index);
            }
            else
            {
                return str;
            }
        }
        protected void SetRefRelations()
        {
            // GetFields on the runtime type returns its public and non-public instance fields, but
            // private fields declared in a base class are not included.
            FieldInfo[] fieldInfos = this.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic);
            //setLogic
            for (int i = 0; i < fieldInfos.Length; i++)
            {
                if (Attribute.IsDefined(fieldInfos[i], typeof(UIElementAttribute)))
                {
                    // A non-empty assetname wins over the object, and the field gets the string. A
                    // null object leaves the field unchanged and logs a warning.
                    if (!string.IsNullOrEmpty(_holder.Name2UIObjects[fieldInfos[i].Name].assetname))
                    {
                        fieldInfos[i].SetValue(this, _holder.Name2UIObjects[fieldInfos[i].Name].assetname);
                    }
                    else
                    {
                        UnityEngine.Object obj = _holder.Name2UIObjects[fieldInfos[i].Name].obj;
                        if (obj != null)
                        {
                            fieldInfos[i].SetValue(this, obj);
                        }
                        else
                        {
                            Debug.LogWarning(fieldInfos[i].Name + " is null");
                        }
                    }
                }
            }

            // Second pass: every button named in the holder's action list gets its listeners
            // rebuilt from its list of function choosers.
            for (int i = 0; i < _holder.ButtonActionList.Count; i++)
            {
                if (_holder.Name2UIObjects.ContainsKey(_holder.ButtonActionList[i].name))
                {
                    ((Button)_holder.Name2UIObjects[_holder.ButtonActionList[i].name].obj).onClick.RemoveAllListeners();
                }
                for (int j = 0; j < _holder.ButtonActionList[i].funChoList.Count; j++)
                {
                    MethodInfo mi = null;
                    // Full type names are compared, such as "Summoner.UI.UIRouter", so the chooser
                    // must name the concrete controller type and not a base class.
                    if (_holder.ButtonActionList[i].funChoList[j].FunNameType.Equals(this.GetType().ToString()))
                    {

                        mi = this.GetType().GetMethod(_holder.ButtonActionList[i].funChoList[j].FunName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic);

                        var param = mi.GetParameters();
                        // Stays null for a parameterless method, which MethodInfo.Invoke accepts
                        // as no arguments.
                        object[] parameters = null;
                        if (param.Length > 0)
                        {
                            parameters = GetParameterObjects(param, _holder.ButtonActionList[i].funChoList[j]);
                        }
                        // Sub-events are resolved once here. Each click reuses these methods and
                        // argument arrays.
                        var methodParams = GetMethod2Params(_holder.ButtonActionList[i].funChoList[j]);
                        ((Button)_holder.Name2UIObjects[_holder.ButtonActionList[i].name].obj).onClick.AddListener(
                            () =>
                            {
                                var obj = mi.Invoke(this, parameters);
                                // Only a bool result picks a sub-event: true runs entry 0 and
                                // false runs entry 1. A void, null or non-bool result ends the
                                // click here.
                                if (obj != null && obj.GetType().Equals(typeof(bool)))
                                {
                                    if (methodParams.Count > 0)
                                    {
                                        if ((bool)obj)
                                        {
                                            methodParams[0].Key.Invoke(Target(methodParams[0].Key), methodParams[0].Value);

                                        }
                                        else
                                        {
                                            methodParams[1].Key.Invoke(Target(methodParams[1].Key), methodParams[1].Value);
                                        }
                                    }
                                }
                            }
                            );
                    }
                    // This check is separate from the one above, so one chooser could match both
                    // only if the controller type had UIRouter's name.
                    if (_holder.ButtonActionList[i].funChoList[j].FunNameType.Equals(typeof(UIRouter).ToString()))
                    {
                        mi = typeof(UIRouter).GetMethod(_holder.ButtonActionList[i].funChoList[j].FunName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic);
                        var param = mi.GetParameters();
                        object[] parameters = null;
                        if (param.Length > 0)
                        {
                            parameters = GetParameterObjects(param, _holder.ButtonActionList[i].funChoList[j]);
                        }
                        var methodParams = GetMethod2Params(_holder.ButtonActionList[i].funChoList[j]);
                        if (_holder.Name2UIObjects.ContainsKey(_holder.ButtonActionList[i].name))
                        {
                            ((Button)_holder.Name2UIObjects[_holder.ButtonActionList[i].name].obj).onClick.AddListener(
                                () =>
                                {
                                    // The Instance property is read on every click, so the router
                                    // in place at click time receives the call.
                                    PropertyInfo pi = typeof(UIRouter).GetProperty("Instance", BindingFlags.Static | BindingFlags.Public);
                                    var router = pi.GetValue(null, null);
                                    var obj = mi.Invoke(router, parameters);
                                    if (obj != null && obj.GetType().Equals(typeof(bool)))
                                    {
                                        if (methodParams.Count > 0)
                                        {
                                            if ((bool)obj)
                                            {
                                                methodParams[0].Key.Invoke(Target(methodParams[0].Key), methodParams[0].Value);

                                            }
                                            else
                                            {
                                                methodParams[1].Key.Invoke(Target(methodParams[1].Key), methodParams[1].Value);
                                            }
                                        }
                                    }
                                }
                            );
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A sub-event runs on the object its method was found on: UIRouter or this controller.
        /// </summary>
        private object Target(MethodInfo mi)
        {
            return mi.DeclaringType == typeof(UIRouter) ? (object)UIRouter.Instance : this;
        }

        /// <summary>
        /// Returns an empty list unless returnBool is set. Entries follow the order of subEvents,
        /// which makes index 0 the true branch and index 1 the false branch.
        /// </summary>
        private List<PairVale<MethodInfo, object[]>> GetMethod2Params(FunChooser funchooser)
        {
            List<PairVale<MethodInfo, object[]>> list = new List<PairVale<MethodInfo, object[]>>();
            if (funchooser.returnBool == true)
            {
                if (funchooser.subEvents.Count > 0)
                {
                    for (int i = 0; i < funchooser.subEvents.Count; i++)
                    {
                        MethodInfo mi = null;
                        // Uses the same full-name matching as the button choosers. The method is
                        // looked up on this controller's type or on UIRouter.
                        if (funchooser.subEvents[i].FunNameType.Equals(this.GetType().ToString()))
                        {
                            mi = this.GetType().GetMethod(funchooser.subEvents[i].FunName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic);
                        }
                        if (funchooser.subEvents[i].FunNameType.Equals(typeof(UIRouter).ToString()))
                        {
                            mi = typeof(UIRouter).GetMethod(funchooser.subEvents[i].FunName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic);
                        }
                        // Each argument array is built once, at binding time.
                        var param = mi.GetParameters();
                        object[] parameters = null;
                        if (param.Length > 0)
                        {
                            parameters = GetSubParameterObjects(param, funchooser.subEvents[i]);
                        }
                        list.Add(new PairVale<MethodInfo, object[]>(mi, parameters));
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Converts each text argument to the matching parameter's declared type, position by
        /// position. For example, a method (int, string) with parameters ["3", "ok"] gets [3,
        /// "ok"]. Any other parameter type is left null. Badly formed text throws FormatException
        /// during SetRefRelations, which runs in the constructor.
        /// </summary>
        private object[] GetParameterObjects(ParameterInfo[] param, FunChooser funchooser)
        {
            var obj = new object[param.Length];
            for (int i = 0; i < obj.Length; i++)
            {
                if (param[i].ParameterType.Equals(typeof(int)))
                {
                    obj[i] = int.Parse(funchooser.parameters[i]);
                }
                else if (param[i].ParameterType.Equals(typeof(long)))
                {
                    obj[i] = long.Parse(funchooser.parameters[i]);
                }
                else if (param[i].ParameterType.Equals(typeof(float)))
                {
                    // float.Parse and double.Parse use the current culture's number format.
                    obj[i] = float.Parse(funchooser.parameters[i]);
                }
                else if (param[i].ParameterType.Equals(typeof(double)))
                {
                    obj[i] = double.Parse(funchooser.parameters[i]);
                }
                else if (param[i].ParameterType.Equals(typeof(string)))
                {
                    obj[i] = funchooser.parameters[i];
                }
                else if (param[i].ParameterType.Equals(typeof(bool)))
                {
                    obj[i] = bool.Parse(funchooser.parameters[i]);
                }
                else if (param[i].ParameterType.Equals(typeof(Color)))
                {
                    obj[i] = UnityStrcutParse.ColorParse(funchooser.parameters[i]);
                }
                else if (param[i].ParameterType.Equals(typeof(Rect)))
                {
                    obj[i] = UnityStrcutParse.RectParse(funchooser.parameters[i]);
                }
                else if (param[i].ParameterType.Equals(typeof(Vector2)))
                {
                    obj[i] = UnityStrcutParse.Vector2Parse(funchooser.parameters[i]);
                }
                else if (param[i].ParameterType.Equals(typeof(Vector3)))
                {
                    obj[i] = UnityStrcutParse.Vector3Parse(funchooser.parameters[i]);
                }
                else if (param[i].ParameterType.Equals(typeof(Vector4)))
                {
                    obj[i] = UnityStrcutParse.Vector4Parse(funchooser.parameters[i]);
                }
            }
            return obj;

        }
        /// <summary>
        /// Does the same conversion as GetParameterObjects, but for the parameters of a sub-event.
        /// </summary>
        private object[] GetSubParameterObjects(ParameterInfo[] param, SubFunChooser funchooser)
        {
            var obj = new object[param.Length];
            for (int i = 0; i < obj.Length; i++)
            {
                if (param[i].ParameterType.Equals(typeof(int)))
                {
                    obj[i] = int.Parse(funchooser.parameters[i]);
                }
                else if (param[i].ParameterType.Equals(typeof(long)))
                {
                    obj[i] = long.Parse(funchooser.parameters[i]);
                }
                else if (param[i].ParameterType.Equals(typeof(float)))
                {
                    obj[i] = float.Parse(funchooser.parameters[i]);
                }
                else if (param[i].ParameterType.Equals(typeof(double)))
                {
                    obj[i] = double.Parse(funchooser.parameters[i]);
                }
                else if (param[i].ParameterType.Equals(typeof(string)))
                {
                    obj[i] = funchooser.parameters[i];
                }
                else if (param[i].ParameterType.Equals(typeof(bool)))
                {
                    obj[i] = bool.Parse(funchooser.parameters[i]);
                }
                else if (param[i].ParameterType.Equals(typeof(Color)))
                {
                    obj[i] = UnityStrcutParse.ColorParse(funchooser.parameters[i]);
                }
                else if (param[i].ParameterType.Equals(typeof(Rect)))
                {
                    obj[i] = UnityStrcutParse.RectParse(funchooser.parameters[i]);
                }
                else if (param[i].ParameterType.Equals(typeof(Vector2)))
                {
                    obj[i] = UnityStrcutParse.Vector2Parse(funchooser.parameters[i]);
                }
                else if (param[i].ParameterType.Equals(typeof(Vector3)))
                {
                    obj[i] = UnityStrcutParse.Vector3Parse(funchooser.parameters[i]);
                }
                else if (param[i].ParameterType.Equals(typeof(Vector4)))
                {
                    obj[i] = UnityStrcutParse.Vector4Parse(funchooser.parameters[i]);
                }
            }
            return obj;

        }

        /// <summary>
        /// This value is kept apart from UIItemControllerBase's own index field.
        /// </summary>
        public int Index
        {
            get
            {
                return this._index;
            }
            set
            {
                this._index = value;
            }
        }
        public string PrefabName
        {
            get
            {
                return this._prefabName;
            }

        }
        /// <summary>
        /// The setter only swaps the reference. It does not rebind fields or buttons.
        /// </summary>
        public BindingHolder Holder
        {
            get
            {
                return this._holder;
            }
            set
            {
                this._holder = value;

            }
        }
        /// <summary>
        /// The setter reparents the view and zeroes its offsets, which stretches it to the anchor's
        /// rect when the view's anchors span that rect. The holder must be non-null.
        /// </summary>
        public Transform Anchor
        {
            get
            {
                return _anchor;
            }
            set
            {
                _anchor = value;
                this._holder.transform.SetParent(value);
                this._holder.transform.localPosition = Vector3.zero;
                this._holder.GetComponent<RectTransform>().localScale = Vector3.one;
                this._holder.GetComponent<RectTransform>().offsetMin = Vector2.zero;
                this._holder.GetComponent<RectTransform>().offsetMax = Vector2.zero;
            }
        }
        /// <summary>
        /// The field list comes from the module's runtime type and is read again by SetValues on
        /// every Update.
        /// </summary>
        public virtual void SetModule(LogicModuleBase module)
        {
            this._module = module;
            this._fields = this._module.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic);
        }

        /// <summary>
        /// For each module field marked with UIElementAttribute whose name is in
        /// LogicName2UIObjects, the mapped object is cast to Text and set to the field's ToString.
        /// For example, a field score = 12 writes "12". A null value clears the label, and the text
        /// is written only when the string differs.
        /// </summary>
        public virtual void SetValues()
        {
            // Does nothing before SetModule, because there are no fields yet.
            if (_fields == null) return;
            if (_holder != null && _module != null)
            {
                for (int i = 0; i < _fields.Length; i++)
                {
                    if (Attribute.IsDefined(_fields[i], typeof(UIElementAttribute)))
                    {
                        if (_holder.LogicName2UIObjects.ContainsKey(_fields[i].Name))
                        {
                            if (_holder.LogicName2UIObjects[_fields[i].Name] != null)
                            {
                                Text label = (Text)_holder.LogicName2UIObjects[_fields[i].Name];
                                object obj = _fields[i].GetValue(_module);
                                if (obj != null)
                                {
                                    if (label.text != _fields[i].GetValue(_module).ToString())
                                    {
                                        label.text = _fields[i].GetValue(_module).ToString();
                                    }
                                }
                                else
                                {
                                    label.text = "";
                                }
                            }
                            else
                            {
                                Debug.LogWarning(_fields[i].Name + " is null");
                            }
                        }
                    }
                }
            }
        }

        public virtual void Update()
        {
            // Labels are refreshed on every call, so a change to the module shows on the next
            // Update.
            SetValues();
            if (_uiListController != null)
            {
                foreach (var item in _uiListController)
                {
                    item.Update();
                }
            }

            if (_popupFeature != null)
            {
                _popupFeature.Update();
            }
            if(_dialogueFeature!=null)
            {
                _dialogueFeature.Update();
            }
           
        }

        public virtual void Close()
        {
            // The holder check makes a second Close do nothing. The lists are cleared so they are
            // not closed again.
            if (_holder != null)
            {
                foreach (var item in _uiListController)
                {
                    item.Close();
                }
                _uiListController.Clear();
                _popupFeature.End();
                _dialogueFeature.End();
                // The view goes back to the pool and can be handed out to another controller,
                // which is why Holder reads null afterwards.
                AssetManager.DeleteAsset(_holder.gameObject);
                _holder = null;
            }
        }
        /// <summary>
        /// Returns the view but keeps the controller and module. GetInsideOfScrollRect later loads
        /// a view again by _prefabName. The holder must be non-null here.
        /// </summary>
        public virtual void GetOutOfScrollRect()
        {
            AssetManager.DeleteAsset(this.Holder.gameObject);
            _holder = null;
        }
        public virtual void GetInsideOfScrollRect()
        {
            _holder = AssetManager.LoadGameObjectPooledSync(_prefabName).GetComponent<BindingHolder>();
            // The pool may hand back another copy: elements and button actions are bound to it.
            SetRefRelations();
        }

        #region IDisposable Support

        /// <summary>
        /// Makes a second Dispose do nothing.
        /// </summary>
        private bool disposedValue = false;

        /// <summary>
        /// Disposal runs in this order: list controllers, dialogue helper, popup helper, the bound
        /// module, then Close, which returns the view. The module is owned here and is disposed
        /// together with the controller.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    foreach (var item in _uiListController)
                    {
                        item.Dispose();
                    }
                    _dialogueFeature.Dispose();
                    _popupFeature.Dispose();
                    if (_module != null)
                    {
                        _module.Dispose();
                    }
                    this.Close();
                }

                disposedValue = true;
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}

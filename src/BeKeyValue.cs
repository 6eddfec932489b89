/* BeValue<TKey,TValue> is simple two Value,KEY is index,Value is object
 * eg：
 *	  BeValue<float,string> _value = new BeValue<float,string>(1.1,"Condition");
 *	  then _value.key=1.1,_value.Value = "Condition"
 *	  you can use _value[1.1] to get string "Condition"
 *	  also you can use _value[1.1] = "100" to reset value.
 * 
*/

public class BeValue<TKey, TValue>
{
    private TKey _key;
    private TValue _value;
    /// <summary>
    /// Key is fixed at construction, and the only way to replace the stored value is the indexer
    /// setter.
    /// </summary>
    public BeValue(TKey key, TValue value)
    {
        _key = key;
        _value = value;
    }

    public TKey Key
    {
        get { return _key; }
    }

    public TValue Value
    {
        get { return _value; }
    }

    public TValue this[TKey key]
    {
        get { return _value; }
        set { _value = value; }
    }
}

public class TriValue<TKey, TValue1, TValue2>
{
    private TKey _key;
    private TValue1 _value1;
    private TValue2 _value2;
    private BeValue<TKey, BeValue<TValue1, TValue2>> _beValue = null;
    /// <summary>
    /// The nested pair is built once from the constructor arguments. Key, Value1 and Value2 read
    /// the separate fields, not the pair.
    /// </summary>
    public TriValue(TKey key, TValue1 value1, TValue2 value2)
    {
        _key = key;
        _value1 = value1;
        _value2 = value2;
        _beValue = new BeValue<TKey, BeValue<TValue1, TValue2>>(_key, new BeValue<TValue1, TValue2>(_value1, _value2));
    }

    public TKey Key
    {
        get { return _key; }
    }

    public TValue1 Value1
    {
        get { return _value1; }
    }

    public TValue2 Value2
    {
        get { return _value2; }
    }

    public BeValue<TValue1, TValue2> this[TKey key]
    {
        get { return _beValue[key]; }
    }
}

/*
 * Base for read-only models backed by a master-data JSON record. A constructor either wraps a
 * given record or looks one up by table name and primary key, and subclasses read their fields
 * from Data. Text is built on first access through the overridable CreateText and is then cached.
 */
using System.Collections.Generic;

public abstract class MADataModel<T> : IDataModel
{
    protected readonly string[] sizeStringList = CommonConst.sizeStringList;

    public MADataModel(JSON.JsonParse data)
    {
        this.Data = data;
    }

    public MADataModel(int pk, string dataName)
    {
        this.pk = pk;
        this.Data = MasterData.Get(dataName, pk);
    }

    /// <summary>
    /// Uses reflection to find T's public constructor that takes a single int, then calls it. Each
    /// call builds a new, uncached instance.
    /// </summary>
    public static T Get(int pk)
    {
        return (T)typeof(T).GetConstructor(new System.Type[] { typeof(int) }).Invoke(new object[] { pk });
    }

    public int pk { get; private set; }

    public virtual string Name { get { return Data["name"].ToString(); } }

    public virtual string Description { get { return Data["description"].ToString(); } }

    public JSON.JsonParse Data { get; private set; }

    Dictionary<string, string> _text;
    public Dictionary<string, string> Text
    {
        get
        {
            if (_text == null)
            {
                _text = CreateText();
            }
            return _text;
        }
    }

    protected virtual Dictionary<string, string> CreateText()
    {
        return new System.Collections.Generic.Dictionary<string, string>();
    }
}

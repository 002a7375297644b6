public class SettingsParamsPair
{
    public int _event;
    public int _value;

    // Constructor that takes no arguments:
    public SettingsParamsPair()
    {
        this._event = 0;
        this._value = 0;
    }

    public SettingsParamsPair(string vals)
    {
        DeSerialize(vals);
    }

    public SettingsParamsPair(int e, int v)
    {
        this._event = e;
        this._value = v;
    }

    public string Serialize()
    {
        return (this._event.ToString() + ":" + this._value.ToString());
    }

    public void DeSerialize(string values)
    {
        // A string without ':' leaves one element, so reading the second one throws
        // IndexOutOfRangeException.
        string[] val_spl = values.Split(':');               // It should split 11:12 to 11 and 12
        // TryParse already writes 0 on failure; the explicit reset keeps the default visible.
        if (!int.TryParse(val_spl[0], out this._event))     // If we can't parse '11' to the int then set event = 0 (default value)
        {
            this._event = 0;
        }
        if (!int.TryParse(val_spl[1], out this._value))     // Same as above, also '12' for value
        {
            this._value = 0;
        }
    }

    public string StringValue
    {
        get { return this._value.ToString(); }
        // Unlike DeSerialize, int.Parse throws on null or non-numeric text instead of defaulting
        // to 0.
        set { this._value = int.Parse(value); }
    }

    public int IntValue
    {
        get { return this._value; }
        set { this._value = value; }
    }

    public string StringEvent
    {
        get { return this._event.ToString(); }
        set { this._event = int.Parse(value); }
    }

    public int IntEvent
    {
        get { return this._event; }
        set { this._event = value; }
    }
}

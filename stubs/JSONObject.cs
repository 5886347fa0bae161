// Stand-in for the third-party JSONObject Unity asset: a real JSON tree (null, bool, number, string, array, object)
// that the save code builds with AddField/Add, reads with HasField/GetField/list/str/f/i/b, prints and parses
// (parsing is handed to System.Text.Json). Numbers keep full precision, so what Print writes reads back the same.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

public class JSONObject
{
    enum Kind { Null, Bool, Number, String, Array, Object }

    Kind kind = Kind.Null;
    List<string> keys;
    double number;
    long integer;
    bool isInteger;

    public List<JSONObject> list;
    public string str;
    public bool b;

    public float f { get { return (float)number; } }
    public long i { get { return isInteger ? integer : (long)number; } }

    public JSONObject() { }

    // maxDepth, storeExcessLevels and strict of the asset are not needed: the text is parsed whole.
    public JSONObject(string text, int maxDepth, bool storeExcessLevels, bool strict)
    {
        if (string.IsNullOrWhiteSpace(text)) return;
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(text))
                CopyFrom(FromElement(doc.RootElement));
        }
        catch (JsonException e)
        {
            Console.Error.WriteLine("JSONObject: could not parse text: " + e.Message);
        }
    }

    static JSONObject FromElement(JsonElement e)
    {
        JSONObject o = new JSONObject();
        switch (e.ValueKind)
        {
            case JsonValueKind.True: o.kind = Kind.Bool; o.b = true; break;
            case JsonValueKind.False: o.kind = Kind.Bool; o.b = false; break;
            case JsonValueKind.String: o.kind = Kind.String; o.str = e.GetString(); break;
            case JsonValueKind.Number:
                o.kind = Kind.Number;
                if (e.TryGetInt64(out o.integer)) { o.isInteger = true; o.number = o.integer; }
                else o.number = e.GetDouble();
                break;
            case JsonValueKind.Array:
                o.kind = Kind.Array; o.list = new List<JSONObject>();
                foreach (JsonElement item in e.EnumerateArray()) o.list.Add(FromElement(item));
                break;
            case JsonValueKind.Object:
                o.kind = Kind.Object; o.list = new List<JSONObject>(); o.keys = new List<string>();
                foreach (JsonProperty p in e.EnumerateObject()) { o.keys.Add(p.Name); o.list.Add(FromElement(p.Value)); }
                break;
        }
        return o;
    }

    void CopyFrom(JSONObject o)
    {
        kind = o.kind; keys = o.keys; list = o.list; str = o.str; b = o.b;
        number = o.number; integer = o.integer; isInteger = o.isInteger;
    }

    static JSONObject StringObject(string val)
    {
        JSONObject o = new JSONObject();
        if (val != null) { o.kind = Kind.String; o.str = val; }
        return o;
    }

    static JSONObject BoolObject(bool val) { return new JSONObject { kind = Kind.Bool, b = val }; }

    public bool HasField(string name)
    {
        return kind == Kind.Object && keys.Contains(name);
    }

    public JSONObject GetField(string name)
    {
        if (kind != Kind.Object) return null;
        int index = keys.IndexOf(name);
        return index < 0 ? null : list[index];
    }

    public void AddField(string name, JSONObject obj)
    {
        if (kind == Kind.Null) { kind = Kind.Object; keys = new List<string>(); list = new List<JSONObject>(); }
        keys.Add(name);
        list.Add(obj ?? new JSONObject());
    }

    public void AddField(string name, string val) { AddField(name, StringObject(val)); }
    public void AddField(string name, bool val) { AddField(name, BoolObject(val)); }
    public void AddField(string name, int val) { AddField(name, new JSONObject { kind = Kind.Number, number = val, integer = val, isInteger = true }); }
    public void AddField(string name, float val) { AddField(name, new JSONObject { kind = Kind.Number, number = val }); }

    public void SetField(string name, JSONObject obj)
    {
        int index = kind == Kind.Object ? keys.IndexOf(name) : -1;
        if (index < 0) AddField(name, obj);
        else list[index] = obj ?? new JSONObject();
    }

    public void Add(JSONObject obj)
    {
        if (kind == Kind.Null) { kind = Kind.Array; list = new List<JSONObject>(); }
        list.Add(obj ?? new JSONObject());
    }

    public void Add(string val) { Add(StringObject(val)); }
    public void Add(bool val) { Add(BoolObject(val)); }

    public JSONObject Copy()
    {
        JSONObject o = new JSONObject();
        o.CopyFrom(this);
        if (keys != null) o.keys = new List<string>(keys);
        if (list != null) o.list = list.ConvertAll(item => item.Copy());
        return o;
    }

    // The game only prints compact text; pretty is accepted and ignored.
    public string Print(bool pretty = false)
    {
        StringBuilder sb = new StringBuilder();
        Write(sb);
        return sb.ToString();
    }

    void Write(StringBuilder sb)
    {
        switch (kind)
        {
            case Kind.Null: sb.Append("null"); break;
            case Kind.Bool: sb.Append(b ? "true" : "false"); break;
            case Kind.Number:
                sb.Append(isInteger ? integer.ToString(CultureInfo.InvariantCulture) : number.ToString("R", CultureInfo.InvariantCulture));
                break;
            case Kind.String: WriteString(sb, str); break;
            case Kind.Array:
                sb.Append('[');
                for (int n = 0; n < list.Count; n++) { if (n > 0) sb.Append(','); list[n].Write(sb); }
                sb.Append(']');
                break;
            case Kind.Object:
                sb.Append('{');
                for (int n = 0; n < list.Count; n++)
                {
                    if (n > 0) sb.Append(',');
                    WriteString(sb, keys[n]);
                    sb.Append(':');
                    list[n].Write(sb);
                }
                sb.Append('}');
                break;
        }
    }

    static void WriteString(StringBuilder sb, string s)
    {
        sb.Append('"');
        foreach (char c in s)
        {
            switch (c)
            {
                case '"': sb.Append("\\\""); break;
                case '\\': sb.Append("\\\\"); break;
                case '\n': sb.Append("\\n"); break;
                case '\r': sb.Append("\\r"); break;
                case '\t': sb.Append("\\t"); break;
                default:
                    if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                    else sb.Append(c);
                    break;
            }
        }
        sb.Append('"');
    }
}

// Stand-in for the JSONObject library (global namespace): an object node that fields are added to and
// that writes itself out as JSON text. Hands on to Newtonsoft.Json's JObject.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class JSONObject
{
    public enum Type { OBJECT }

    private readonly JObject node = new JObject();

    public JSONObject(Type t)
    {
    }

    public void AddField(string name, string val) { node[name] = new JValue(val); }
    public void AddField(string name, bool val) { node[name] = new JValue(val); }
    public void AddField(string name, int val) { node[name] = new JValue(val); }
    public void AddField(string name, long val) { node[name] = new JValue(val); }
    public void AddField(string name, float val) { node[name] = new JValue(val); }
    public void AddField(string name, double val) { node[name] = new JValue(val); }
    public void AddField(string name, JSONObject obj) { node[name] = obj == null ? JValue.CreateNull() : obj.node.DeepClone(); }

    public override string ToString()
    {
        return node.ToString(Formatting.None);
    }
}

// Stand-in for the MiniJSON copy in namespace MiniJSONV (a bundled JSON helper): Deserialize gives Dictionary<string, object>, List<object>, long for whole numbers, double, string, bool and null; Serialize writes them back. Hands on to System.Text.Json.
namespace MiniJSONV
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            return BestHTTP.JsonShapes.Decode(json, true);
        }

        public static string Serialize(object obj)
        {
            return BestHTTP.JsonShapes.Encode(obj);
        }
    }
}

// Stand-in for the MiniJSON bundled in the Facebook SDK for Unity (Facebook.MiniJSON): Deserialize gives Dictionary<string, object>, List<object>, long for whole numbers, double, string, bool and null; Serialize writes them back. Hands on to System.Text.Json.
namespace Facebook.MiniJSON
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

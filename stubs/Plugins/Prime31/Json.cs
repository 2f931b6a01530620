// Stand-in for Prime31's Prime31.Json: real JSON written by System.Text.Json.
using System.Text.Json;

namespace Prime31
{
    public static class Json
    {
        public static string encode(object obj)
        {
            return JsonSerializer.Serialize<object>(obj);
        }
    }
}

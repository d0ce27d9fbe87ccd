// Stand-in for the JsonFx library: JsonWriter and JsonReader hand on to System.Text.Json, public fields included.
using System.Text.Json;

namespace JsonFx.Json
{
	public static class JsonWriter
	{
		static readonly JsonSerializerOptions sOptions = new JsonSerializerOptions { IncludeFields = true };

		public static string Serialize(object value) { return JsonSerializer.Serialize(value, value.GetType(), sOptions); }
	}

	public static class JsonReader
	{
		static readonly JsonSerializerOptions sOptions = new JsonSerializerOptions { IncludeFields = true };

		public static T Deserialize<T>(string value) { return JsonSerializer.Deserialize<T>(value, sOptions); }
	}
}

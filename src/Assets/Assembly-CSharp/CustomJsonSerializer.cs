using Newtonsoft.Json;
using RestSharp.Serializers;

/// <summary>Serializes AzureWebAppApi request bodies to JSON with Newtonsoft.Json (honours its JsonProperty names).</summary>
public class CustomJsonSerializer : ISerializer
{
	public string ContentType { get; set; } = "application/json";

	public string Serialize(object obj)
	{
		return JsonConvert.SerializeObject(obj);
	}
}

using Newtonsoft.Json;

/// <summary>
/// An id with its display name (statuses, payment and shipping methods, stores, attributes).
/// Two pairs are equal when both id and name are equal.
/// </summary>
public class IdNamePair
{
    public string id { get; set; }
    public string name { get; set; }

    public IdNamePair()
    {
    }

    public IdNamePair(string id, string name)
    {
        this.id = id;
        this.name = name;
    }

    /// <summary>
    /// Reads a pair stored as a JSON object, e.g. {"id":"1","name":"Główny"}; an empty text
    /// gives null.
    /// </summary>
    public static IdNamePair Parse(string text)
    {
        if (string.IsNullOrWhiteSpace(text))
            return null;
        return JsonConvert.DeserializeObject<IdNamePair>(text);
    }

    public override bool Equals(object obj)
    {
        return obj is IdNamePair other && id == other.id && name == other.name;
    }

    public override int GetHashCode()
    {
        return (id ?? "").GetHashCode() ^ (name ?? "").GetHashCode();
    }

    public override string ToString()
    {
        return $"{id} ({name})";
    }
}

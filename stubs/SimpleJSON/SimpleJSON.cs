// Stand-in for the SimpleJSON library, which no registry here serves: a small replacement of the
// calls the scripts make, with parsing handed on to System.Text.Json. A missing key (or a JSON null)
// gives a node that equals null and whose own keys are missing too.
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            using (JsonDocument document = JsonDocument.Parse(aJSON))
            {
                return new JSONNode(document.RootElement.Clone());
            }
        }
    }

    public class JSONNode
    {
        readonly JsonElement? element;

        internal JSONNode(JsonElement? element)
        {
            this.element = element?.ValueKind == JsonValueKind.Null ? null : element;
        }

        public JSONNode this[string aKey]
        {
            get
            {
                JsonElement value = default;
                bool found = element?.ValueKind == JsonValueKind.Object && element.Value.TryGetProperty(aKey, out value);
                return new JSONNode(found ? value : null);
            }
        }

        public JSONNode this[int aIndex]
        {
            get { return new JSONNode(aIndex >= 0 && aIndex < Count && element?.ValueKind == JsonValueKind.Array ? element.Value[aIndex] : null); }
        }

        public int Count
        {
            get
            {
                switch (element?.ValueKind)
                {
                    case JsonValueKind.Array: return element.Value.GetArrayLength();
                    case JsonValueKind.Object: return element.Value.EnumerateObject().Count();
                    default: return 0;
                }
            }
        }

        /// <summary>The text of a string, number or boolean; empty for anything else.</summary>
        public string Value
        {
            get
            {
                switch (element?.ValueKind)
                {
                    case JsonValueKind.String: return element.Value.GetString();
                    case JsonValueKind.Number:
                    case JsonValueKind.True:
                    case JsonValueKind.False: return element.Value.GetRawText();
                    default: return string.Empty;
                }
            }
        }

        public double AsDouble
        {
            get { return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double number) ? number : 0; }
        }

        public int AsInt { get { return (int)AsDouble; } }

        /// <summary>True for JSON true and for the string "true".</summary>
        public bool AsBool { get { return bool.TryParse(Value, out bool value) && value; } }

        public static bool operator ==(JSONNode a, object b)
        {
            return b == null ? (object)a == null || a.element == null : ReferenceEquals(a, b);
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(JSONNode node)
        {
            return node != null;
        }

        public override bool Equals(object obj)
        {
            return this == obj;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}

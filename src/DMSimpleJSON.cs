/*
 * Turns JSON text into a tree of JSONClass, JSONArray and JSONData nodes, writes that tree back
 * out as JSON, and lets callers read or write nested paths through the indexers. Parsing is a
 * recursive descent over one shared position that ParseValue, ParseString and the skip helpers
 * each advance. Every scalar keeps its text, with a flag that decides whether it is written quoted
 * or bare. A read that finds nothing returns a JSONLazy placeholder that stays out of its parent
 * until it is written. JSON.ReplaceDic is consulted only while parsing string values; keys are
 * never replaced.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

// DMSimpleJSON: the maker's small JSON DOM. A missing key or index reads as an empty node that
// equals null (Value "", As* 0/false); writing to it creates it, and any missing parents, in place.
namespace DMSimpleJSON
{
	public static class JSON
	{
		/// <summary>While set, a string value equal to a key is read as that key's value (language override).</summary>
		public static Dictionary<string, string> ReplaceDic;

		public static JSONNode Parse(string aJSON) {
			return JSONNode.Parse(aJSON);
		}
	}

	public abstract class JSONNode
	{
		/// <summary>
		/// Invariant culture makes "1.5" parse and print the same whatever the device locale is.
		/// </summary>
		protected static readonly CultureInfo IC = CultureInfo.InvariantCulture;

		public virtual JSONNode this[string aKey] { get { return new JSONLazy(this, aKey); } set { Add(aKey, value); } }
		public virtual JSONNode this[int aIndex] { get { return new JSONLazy(this, null); } set { Add(value); } }
		public virtual string Value { get { return ""; } set { SetData(value, false); } }
		public virtual int Count { get { return 0; } }
		public virtual IEnumerable<JSONNode> Childs { get { return new JSONNode[0]; } }
		public virtual JSONArray AsArray { get { return this as JSONArray; } }
		public virtual JSONClass AsObject { get { return this as JSONClass; } }

		// A scalar has no children: adding to it or removing from it changes nothing.
		public virtual void Add(string aKey, JSONNode aItem) {}
		public virtual void Add(JSONNode aItem) {}
		public virtual JSONNode Remove(string aKey) { return null; }
		public virtual JSONNode Remove(int aIndex) { return null; }
		// A container has no scalar value: setting one is ignored.
		internal virtual void SetData(string aData, bool aBare) {}

		public int AsInt {
			// Integer style only, so "1.5" or "1e3" reads as 0 here although AsFloat reads them.
			get { int v; return int.TryParse(Value, NumberStyles.Integer, IC, out v) ? v : 0; }
			set { SetData(value.ToString(IC), true); }
		}
		public long AsLong {
			get { long v; return long.TryParse(Value, NumberStyles.Integer, IC, out v) ? v : 0; }
			set { SetData(value.ToString(IC), true); }
		}
		public float AsFloat {
			get { float v; return float.TryParse(Value, NumberStyles.Float, IC, out v) ? v : 0; }
			// A finite float is stored bare; NaN or infinity is stored quoted, so the written text
			// stays valid JSON.
			set { SetData(value.ToString("R", IC), float.IsFinite(value)); }
		}
		public double AsDouble {
			get { double v; return double.TryParse(Value, NumberStyles.Float, IC, out v) ? v : 0; }
			set { SetData(value.ToString("R", IC), double.IsFinite(value)); }
		}
		/// <summary>"true"/"false" in any case, or a number (non-zero is true); anything else is false.</summary>
		public bool AsBool {
			get {
				bool b; double d;
				if (bool.TryParse(Value, out b)) return b;
				return double.TryParse(Value, NumberStyles.Float, IC, out d) && d != 0;
			}
			set { SetData(value ? "true" : "false", true); }
		}

		public static implicit operator JSONNode(string s) { return new JSONData(s); }
		/// <summary>
		/// A null reference gives null, while a missing placeholder gives "" through Value.
		/// </summary>
		public static implicit operator string(JSONNode d) { return (object)d == null ? null : d.Value; }

		// A node that is null or still missing (never written) equals null; otherwise nodes compare by reference.
		public static bool operator ==(JSONNode a, object b) { return ReferenceEquals(Real(a), b is JSONNode ? Real((JSONNode)b) : b); }
		public static bool operator !=(JSONNode a, object b) { return !(a == b); }
		public override bool Equals(object obj) { return this == obj; }
		public override int GetHashCode() { return base.GetHashCode(); }
		/// <summary>
		/// A placeholder compares as the node it created, or as null before its first write.
		/// </summary>
		static JSONNode Real(JSONNode n) { JSONLazy l = n as JSONLazy; return (object)l == null ? n : l.real; }

		public override string ToString() {
			StringBuilder sb = new StringBuilder();
			Write(sb);
			return sb.ToString();
		}
		internal abstract void Write(StringBuilder sb);

		internal static void Write(StringBuilder sb, JSONNode aNode) {
			// A null child reference inside a container is written as the JSON literal null.
			if ((object)aNode == null) sb.Append("null");
			else aNode.Write(sb);
		}

		internal static void WriteString(StringBuilder sb, string s) {
			sb.Append('"');
			foreach (char c in s) {
				switch (c) {
				case '"': sb.Append("\\\""); break;
				case '\\': sb.Append("\\\\"); break;
				case '\n': sb.Append("\\n"); break;
				case '\r': sb.Append("\\r"); break;
				case '\t': sb.Append("\\t"); break;
				case '\b': sb.Append("\\b"); break;
				case '\f': sb.Append("\\f"); break;
				default:
					if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
					else sb.Append(c);
					break;
				}
			}
			sb.Append('"');
		}

		/// <summary>Null, empty or blank text gives null; malformed text throws FormatException.</summary>
		public static JSONNode Parse(string aJSON) {
			// Whitespace-only text also gives null rather than an error.
			if (string.IsNullOrWhiteSpace(aJSON)) return null;
			int pos = 0;
			JSONNode node = ParseValue(aJSON, ref pos);
			SkipSpace(aJSON, ref pos);
			// Trailing text after the first value is an error, e.g. "{} x" fails at the x.
			if (pos < aJSON.Length) throw Error(aJSON, pos);
			return node;
		}

		static FormatException Error(string s, int pos) {
			return new FormatException("JSON parse error at " + pos + (pos < s.Length ? " ('" + s[pos] + "')" : " (end)"));
		}

		/// <summary>
		/// A byte order mark is skipped like whitespace, so text that starts with one still parses.
		/// </summary>
		static void SkipSpace(string s, ref int pos) {
			while (pos < s.Length && (char.IsWhiteSpace(s[pos]) || s[pos] == '\uFEFF')) pos++;
		}

		/// <summary>
		/// Consumes c only when it is the next non-space character; otherwise pos stays on that
		/// character.
		/// </summary>
		static bool Next(string s, ref int pos, char c) {
			SkipSpace(s, ref pos);
			if (pos < s.Length && s[pos] == c) { pos++; return true; }
			return false;
		}

		static JSONNode ParseValue(string s, ref int pos) {
			SkipSpace(s, ref pos);
			if (pos >= s.Length) throw Error(s, pos);
			char c = s[pos];
			if (c == '{') {
				pos++;
				JSONClass obj = new JSONClass();
				// "{}" or "{ }" gives an empty object without entering the key loop.
				if (Next(s, ref pos, '}')) return obj;
				do {
					SkipSpace(s, ref pos);
					// Keys must be quoted strings; an unquoted key such as {a:1} throws here.
					if (pos >= s.Length || s[pos] != '"') throw Error(s, pos);
					string key = ParseString(s, ref pos);
					if (!Next(s, ref pos, ':')) throw Error(s, pos);
					// A repeated key overwrites the earlier value through the dictionary indexer,
					// so the last one wins.
					obj.Add(key, ParseValue(s, ref pos));
				} while (Next(s, ref pos, ','));
				if (!Next(s, ref pos, '}')) throw Error(s, pos);
				return obj;
			}
			if (c == '[') {
				pos++;
				JSONArray arr = new JSONArray();
				if (Next(s, ref pos, ']')) return arr;
				do {
					arr.Add(ParseValue(s, ref pos));
				} while (Next(s, ref pos, ','));
				if (!Next(s, ref pos, ']')) throw Error(s, pos);
				return arr;
			}
			if (c == '"') {
				string str = ParseString(s, ref pos);
				string replaced;
				// Replacement happens once at parse time; later changes to ReplaceDic do not
				// affect trees already parsed.
				if (JSON.ReplaceDic != null && JSON.ReplaceDic.TryGetValue(str, out replaced)) str = replaced;
				return new JSONData(str);
			}
			// A bare token: a number, true, false or null, kept as written.
			int start = pos;
			while (pos < s.Length && ",:]}\"{[".IndexOf(s[pos]) < 0 && !char.IsWhiteSpace(s[pos])) pos++;
			// The token ends at any structural character, quote or whitespace, so "12abc" is taken
			// whole and then rejected.
			string token = s.Substring(start, pos - start);
			double num;
			// The parsed literal null is a JSONData whose Value is "null"; it does not compare
			// equal to null.
			if (token == "true" || token == "false" || token == "null"
			    || ((c == '-' || char.IsDigit(c)) && double.TryParse(token, NumberStyles.Float, IC, out num))) {
				return new JSONData(token, true);
			}
			throw Error(s, start);
		}

		static string ParseString(string s, ref int pos) {
			StringBuilder sb = new StringBuilder();
			// Steps over the opening quote, which the caller has already checked.
			pos++;
			while (pos < s.Length) {
				char c = s[pos++];
				if (c == '"') return sb.ToString();
				if (c != '\\') { sb.Append(c); continue; }
				// A backslash as the last character breaks out and throws as an unterminated
				// string.
				if (pos >= s.Length) break;
				c = s[pos++];
				switch (c) {
				case 'n': sb.Append('\n'); break;
				case 'r': sb.Append('\r'); break;
				case 't': sb.Append('\t'); break;
				case 'b': sb.Append('\b'); break;
				case 'f': sb.Append('\f'); break;
				case 'u':
					if (pos + 4 > s.Length) throw Error(s, pos);
					// Exactly four hex digits are read; a non-hex digit makes int.Parse throw
					// FormatException.
					sb.Append((char)int.Parse(s.Substring(pos, 4), NumberStyles.HexNumber, IC));
					pos += 4;
					break;
				// Any other escaped character stands for itself, so \/ gives '/'.
				default: sb.Append(c); break;
				}
			}
			throw Error(s, pos);
		}
	}

	public class JSONData : JSONNode
	{
		string m_Data;
		bool m_Bare;

		public JSONData(string aData) : this(aData, false) {}
		/// <summary>
		/// Null text is stored as "", so Value never returns null.
		/// </summary>
		internal JSONData(string aData, bool aBare) { m_Data = aData ?? ""; m_Bare = aBare; }

		public override string Value { get { return m_Data; } set { SetData(value, false); } }
		internal override void SetData(string aData, bool aBare) { m_Data = aData ?? ""; m_Bare = aBare; }

		internal override void Write(StringBuilder sb) {
			// Bare data is written verbatim, which keeps numbers and true/false unquoted on
			// output.
			if (m_Bare) sb.Append(m_Data);
			else WriteString(sb, m_Data);
		}
	}

	public class JSONArray : JSONNode
	{
		List<JSONNode> m_List = new List<JSONNode>();

		/// <summary>Reading past the end gives a missing node; writing there appends.</summary>
		public override JSONNode this[int aIndex] {
			// With two elements, arr[5] gives a placeholder; writing through it appends at index
			// 2, not 5.
			get { return aIndex >= 0 && aIndex < m_List.Count ? m_List[aIndex] : new JSONLazy(this, null); }
			set {
				if (aIndex >= 0 && aIndex < m_List.Count) m_List[aIndex] = value;
				else m_List.Add(value);
			}
		}
		/// <summary>A numeric key is an index.</summary>
		public override JSONNode this[string aKey] {
			get { int i; return int.TryParse(aKey, NumberStyles.Integer, IC, out i) ? this[i] : new JSONLazy(this, null); }
			// A non-numeric key appends the value at the end instead of being ignored.
			set { int i; if (int.TryParse(aKey, NumberStyles.Integer, IC, out i)) this[i] = value; else Add(value); }
		}
		public override int Count { get { return m_List.Count; } }
		/// <summary>
		/// A copy of the list is returned, so adding or removing while iterating does not disturb
		/// the loop.
		/// </summary>
		public override IEnumerable<JSONNode> Childs { get { return m_List.ToArray(); } }
		public IEnumerator GetEnumerator() { return Childs.GetEnumerator(); }

		/// <summary>
		/// The key is ignored: the item is always appended.
		/// </summary>
		public override void Add(string aKey, JSONNode aItem) { m_List.Add(aItem); }
		public override void Add(JSONNode aItem) { m_List.Add(aItem); }
		public override JSONNode Remove(int aIndex) {
			// An out-of-range index returns null and leaves the list unchanged.
			if (aIndex < 0 || aIndex >= m_List.Count) return null;
			JSONNode node = m_List[aIndex];
			m_List.RemoveAt(aIndex);
			return node;
		}
		public override JSONNode Remove(string aKey) {
			int i;
			return int.TryParse(aKey, NumberStyles.Integer, IC, out i) ? Remove(i) : null;
		}

		internal override void Write(StringBuilder sb) {
			sb.Append('[');
			for (int i = 0; i < m_List.Count; i++) {
				if (i > 0) sb.Append(',');
				Write(sb, m_List[i]);
			}
			sb.Append(']');
		}
	}

	public class JSONClass : JSONNode
	{
		/// <summary>
		/// Insertion order is kept, so numeric indexing and written output follow the order keys
		/// were first added.
		/// </summary>
		OrderedDictionary<string, JSONNode> m_Dict = new OrderedDictionary<string, JSONNode>();

		/// <summary>The key/value pairs in insertion order.</summary>
		public OrderedDictionary<string, JSONNode> Dict { get { return m_Dict; } }

		public override JSONNode this[string aKey] {
			// A missing key gives a placeholder that remembers the key, so a later write inserts
			// under that name.
			get { JSONNode node; return m_Dict.TryGetValue(aKey, out node) ? node : new JSONLazy(this, aKey); }
			set { m_Dict[aKey] = value; }
		}
		/// <summary>The value at a position in insertion order; past the end it is a missing node.</summary>
		public override JSONNode this[int aIndex] {
			get { return aIndex >= 0 && aIndex < m_Dict.Count ? m_Dict.GetAt(aIndex).Value : new JSONLazy(this, null); }
			set {
				// Past the end, the value is added under a new unique key rather than at that
				// position.
				if (aIndex >= 0 && aIndex < m_Dict.Count) m_Dict.SetAt(aIndex, value);
				else Add(value);
			}
		}
		public override int Count { get { return m_Dict.Count; } }
		public override IEnumerable<JSONNode> Childs { get { return new List<JSONNode>(m_Dict.Values); } }

		public bool ContainsKey(string aKey) { return m_Dict.ContainsKey(aKey); }
		public string GetKey(int aIndex) { return m_Dict.GetAt(aIndex).Key; }

		/// <summary>Without a key the item gets a new unique one.</summary>
		public override void Add(string aKey, JSONNode aItem) { m_Dict[aKey ?? Guid.NewGuid().ToString()] = aItem; }
		/// <summary>
		/// Items added without a key get a generated key, so objects can take array-style appends.
		/// </summary>
		public override void Add(JSONNode aItem) { Add(null, aItem); }
		public override JSONNode Remove(string aKey) {
			JSONNode node;
			// Returns null when the key is absent.
			return m_Dict.Remove(aKey, out node) ? node : null;
		}
		public override JSONNode Remove(int aIndex) {
			if (aIndex < 0 || aIndex >= m_Dict.Count) return null;
			JSONNode node = m_Dict.GetAt(aIndex).Value;
			m_Dict.RemoveAt(aIndex);
			return node;
		}

		internal override void Write(StringBuilder sb) {
			sb.Append('{');
			bool first = true;
			// Entries are written in insertion order, comma-separated, with each key escaped as a
			// string.
			foreach (KeyValuePair<string, JSONNode> kv in m_Dict) {
				if (!first) sb.Append(',');
				first = false;
				WriteString(sb, kv.Key);
				sb.Append(':');
				Write(sb, kv.Value);
			}
			sb.Append('}');
		}
	}

	/// <summary>
	/// A key or index that is not there. It reads empty and equals null; the first write puts a
	/// node of the kind needed (object, array or value) in its parent, and later calls go to that node.
	/// </summary>
	internal class JSONLazy : JSONNode
	{
		JSONNode m_Parent;
		string m_Key;
		internal JSONNode real;

		/// <summary>
		/// A null key marks an index read; writing through it appends to the parent instead of
		/// inserting by name.
		/// </summary>
		public JSONLazy(JSONNode aParent, string aKey) { m_Parent = aParent; m_Key = aKey; }

		/// <summary>
		/// Example: on an object root, root["a"]["b"] = x makes root["a"] create a JSONClass under
		/// "a" here, then sets "b" on it.
		/// </summary>
		JSONNode Make(JSONNode aNode) {
			if ((object)real != null) return real;
			// Another reference to the same key may have created it in the meantime.
			JSONNode cur = m_Key == null ? null : m_Parent[m_Key];
			// Reusing an existing node keeps two placeholders for the same key from adding two
			// separate nodes.
			if ((object)cur != null && !(cur is JSONLazy)) return real = cur;
			real = aNode;
			// If the parent is itself a placeholder, this Add makes the parent create its own node
			// first, building the whole missing chain.
			if (m_Key == null) m_Parent.Add(aNode);
			else m_Parent.Add(m_Key, aNode);
			return real;
		}

		public override JSONNode this[string aKey] {
			// Before the first write, reading deeper only builds more placeholders and changes
			// nothing.
			get { return (object)real == null ? new JSONLazy(this, aKey) : real[aKey]; }
			set { Make(new JSONClass())[aKey] = value; }
		}
		public override JSONNode this[int aIndex] {
			get { return (object)real == null ? new JSONLazy(this, null) : real[aIndex]; }
			// An index write creates an array; on an object parent with a null key it is appended
			// under a generated key.
			set { Make(new JSONArray())[aIndex] = value; }
		}
		public override string Value { get { return (object)real == null ? "" : real.Value; } set { SetData(value, false); } }
		public override int Count { get { return (object)real == null ? 0 : real.Count; } }
		public override IEnumerable<JSONNode> Childs { get { return (object)real == null ? new JSONNode[0] : real.Childs; } }
		/// <summary>
		/// Null until the first write, even though the placeholder may be used as either kind.
		/// </summary>
		public override JSONArray AsArray { get { return real as JSONArray; } }
		public override JSONClass AsObject { get { return real as JSONClass; } }

		public override void Add(string aKey, JSONNode aItem) { Make(new JSONClass()).Add(aKey, aItem); }
		public override void Add(JSONNode aItem) { Make(new JSONArray()).Add(aItem); }
		public override JSONNode Remove(string aKey) { return (object)real == null ? null : real.Remove(aKey); }
		public override JSONNode Remove(int aIndex) { return (object)real == null ? null : real.Remove(aIndex); }
		/// <summary>
		/// Sets the data twice because Make may return an existing node; if that node is a
		/// container, the value is ignored.
		/// </summary>
		internal override void SetData(string aData, bool aBare) { Make(new JSONData(aData, aBare)).SetData(aData, aBare); }

		// A missing node stored in a container is written as null.
		internal override void Write(StringBuilder sb) {
			if ((object)real == null) sb.Append("null");
			else real.Write(sb);
		}
	}
}

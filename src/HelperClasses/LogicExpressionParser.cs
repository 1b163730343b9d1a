/*
 * Turns a text expression that mixes boolean, comparison and arithmetic operators into a tree of
 * LogicNode objects using a shunting-yard parser, converts that tree to and from a compact postfix
 * bytecode, and renders it back as text. Tokenize splits the text, and Parse drives two stacks,
 * calling PopOperator to fold operators into nodes. SerializeExpression and DeserializeExpression
 * both number variables by the enumeration order of the variableMappings dictionary, so bytecode
 * decodes correctly only against a mapping with the same keys in the same order. ToInfix and
 * ConvertToJson present a parsed tree for display.
 */
using EVLAZA.PDMObjects;
using Newtonsoft.Json;
using System.Globalization;
using System.Text.RegularExpressions;
namespace EVLAZA.HelperClasses
{
	/// <summary>
	/// Holds the outcome of Parse or DeserializeExpression. On success ParsedTree holds the root
	/// and ErrorMessage stays null; on failure only ErrorMessage is set, so Success is derived from
	/// the tree rather than stored.
	/// </summary>
	public class LogicParseResult
	{
		public LogicNode? ParsedTree { get; set; }
		public string? ErrorMessage { get; set; }
		public bool Success => ParsedTree != null;
	}

	public static class LogicExpressionParser
	{
		/// <summary>
		/// Leading byte of an operand in the bytecode: Var is followed by one variable-index byte,
		/// and Const by four little-endian float bytes. Values 1 and 2 lie below every Op code, so
		/// the first byte alone tells operands from operators.
		/// </summary>
		private enum Tag : byte
		{
			Var = 1,
			Const = 2,
		}

		/// <summary>
		/// Single-byte opcodes written after their operands in postfix order. The high nibble
		/// groups comparisons (0x1_), logic (0x2_) and arithmetic (0x3_). Not is the only unary
		/// code; every other code takes two stack entries when decoded.
		/// </summary>
		private enum Op : byte
		{
			// comparison & same-level
			Gt = 0x10,
			Lt = 0x11,
			Ge = 0x12,
			Le = 0x13,
			Eq = 0x14,
			Ne = 0x15,

			// logic
			Or = 0x20,
			Xor = 0x21,
			And = 0x22,
			Nand = 0x23,
			Nor = 0x24,
			Not = 0x25,

			// math
			Add = 0x30,
			Sub = 0x31,
			Mul = 0x32,
			Div = 0x33,
			Mod = 0x34,
			Pow = 0x35,
		}
		/// <summary>
		/// Logic operators bind loosest, comparisons bind above them and "^" binds tightest. Because
		/// of this, "$a + 1 &gt; 2" groups as "($a + 1) &gt; 2", and equal ranks fold left to right.
		/// </summary>
		private static readonly Dictionary<string, int> OperatorPrecedence = new()
		{
			{ ">", 4 },
			{ "<", 4 },
			{ ">=", 4 },
			{ "<=", 4 },
			{ "==", 4 },
			{ "!=", 4 },
			{ "OR", 0 },
			{ "XOR", 1 },
			{ "AND", 2 },
			{ "NAND", 2 },
			{ "NOR", 2 },
			{ "NOT", 3 },
			{ "+", 5 },
			{ "-", 5 },
			{ "*", 6 },
			{ "/", 6 },
			{ "%", 6 },
			{ "^", 7 }
		};

		/// <summary>
		/// Operands go onto the values stack, while operators and "(" wait on the operators stack
		/// until a lower-or-equal-ranked operator, a ")" or the end of input folds them into nodes.
		/// For example, in "NOT $a AND $b" NOT is pushed, then $a, and AND then finds NOT (rank 3)
		/// on top and folds it first, giving (NOT $a) AND $b. Any exception, such as popping an
		/// empty values stack for empty input, becomes an ErrorMessage instead of propagating.
		/// </summary>
		public static LogicParseResult Parse(string expression, Dictionary<string, TriggerSource> variableMappings)
		{
			try
			{
				var tokens = Tokenize(expression);
				var values = new Stack<LogicNode>();
				var operators = new Stack<string>();

				foreach (string token in tokens)
				{
					if (token.StartsWith("$") && variableMappings.ContainsKey(token[1..]))
					{
						string varKey = token[1..];
						var info = variableMappings[varKey];
						values.Push(new LogicNode
						{
							Type = "Reference",
							Value = varKey,
							SourceObjectID = info.SourceObjectID,
							OutputLinkID = info.OutputLinkID
						});
					}
					else if (double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
						values.Push(new LogicNode { Type = "Constant", Value = token });
					else if (IsReference(token))
					{
						var parts = token.Split('.');
						int objectID = int.Parse(parts[0]);
						int linkID = int.Parse(parts[1]);
						values.Push(new LogicNode { Type = "Reference", Value = token[1..], SourceObjectID = objectID, OutputLinkID = linkID });
					}
					else if (token == "(")
						operators.Push(token);
					else if (token == ")")
					{
						// Folds everything back to the matching "(", which is then discarded.
						// Running out of operators before finding one means the ")" had no
						// partner.
						while (operators.Count > 0 && operators.Peek() != "(")
						{
							var node = PopOperator(operators, values);
							if (node == null) return new LogicParseResult { ErrorMessage = "Mismatched parentheses" };
							values.Push(node);
						}
						if (operators.Count == 0) return new LogicParseResult { ErrorMessage = "Mismatched parentheses" };
						operators.Pop();
					}
					else if (OperatorPrecedence.ContainsKey(token))
					{
						// Waiting operators of equal or higher rank are folded before the new one
						// is pushed. A "(" stops the loop, so nothing inside a group is folded
						// across it.
						while (operators.Count > 0 && operators.Peek() != "(" && OperatorPrecedence[operators.Peek()] >= OperatorPrecedence[token])
						{
							var node = PopOperator(operators, values);
							if (node == null) return new LogicParseResult { ErrorMessage = "Invalid expression" };
							values.Push(node);
						}
						operators.Push(token);
					}
					else if (token == "TRUE" || token == "FALSE")
						values.Push(new LogicNode { Type = "Constant", Value = token });
					else
						return new LogicParseResult { ErrorMessage = $"Unexpected token: {token}" };
				}

				// Folds whatever is left. An unclosed "(" reaches PopOperator here, which returns
				// null for it, so the message is "Invalid expression" rather than one about
				// parentheses.
				while (operators.Count > 0)
				{
					var node = PopOperator(operators, values);
					if (node == null) return new LogicParseResult { ErrorMessage = "Invalid expression" };
					values.Push(node);
				}

				return new LogicParseResult { ParsedTree = values.Pop() };
			}
			catch (Exception ex)
			{
				return new LogicParseResult { ErrorMessage = $"Parsing error: {ex.Message}" };
			}
		}

		/// <summary>
		/// Pops one operator and builds its node from the value stack. NOT takes the top value as
		/// its only child, in Left. Binary operators take the top value as Right and the one below
		/// as Left, so "$a - 2" keeps $a on the left. Returns null when no operator is waiting,
		/// when operands are too few, or when the popped entry is not a known operator, such as
		/// "(".
		/// </summary>
		private static LogicNode? PopOperator(Stack<string> operators, Stack<LogicNode> values)
		{
			if (operators.Count == 0) return null;
			string op = operators.Pop();
			if (op == "NOT")
			{
				if (values.Count < 1) return null;
				return new LogicNode { Type = "Operator", Value = op, Left = values.Pop() };
			}

			if (values.Count < 2) return null;
			var right = values.Pop();
			var left = values.Pop();

			// Logic and comparison operators share Type "Operator", while arithmetic ones get
			// "Math". SerializeExpression and ToInfix accept both types.
			if (op == "AND" || op == "OR" || op == "XOR" || op == "NAND" || op == "NOR" || op == ">" || op == "<" || op == ">=" || op == "<=" || op == "==" || op == "!=")
				return new LogicNode { Type = "Operator", Value = op, Left = left, Right = right };
			if (op == "+" || op == "-" || op == "*" || op == "/" || op == "%" || op == "^")
				return new LogicNode { Type = "Math", Value = op, Left = left, Right = right };

			return null;
		}

		private static List<string> Tokenize(string expression)
		{
			var tokens = new List<string>();
			// Regex alternatives are tried in order. Two-character comparisons come before ">" and
			// "<", keywords need word boundaries so that a word like "ANDY" is not split, and a
			// decimal is tried before a plain integer. Characters that match no alternative,
			// including whitespace, are skipped without error.
			string pattern = @"(\(|\)|\bAND\b|\bOR\b|\bXOR\b|\bNOT\b|\bNAND\b|\bNOR\b|\bTRUE\b|\bFALSE\b|==|!=|>=|<=|>|<|\+|-|\*|\/|%|\^)|(\$[a-zA-Z_][a-zA-Z0-9_]*)|(\d+\.\d+|\d+)";
			foreach (Match match in Regex.Matches(expression, pattern, RegexOptions.IgnoreCase))
			{
				string value = match.Value;
				// Keywords are upper-cased so that "and" finds "AND" in OperatorPrecedence.
				// Variable tokens keep their case because Parse looks them up in variableMappings
				// exactly as typed.
				if (value.StartsWith("$"))
					tokens.Add(value);
				else
					tokens.Add(value.ToUpper());
			}
			return tokens;
		}

		private static bool IsReference(string token) => Regex.IsMatch(token, @"^\d+\.\d+$");

		/// <summary>
		/// Returns indented JSON of the tree on success, or a plain "Error: ..." string on failure,
		/// so callers must check Success before treating the result as JSON.
		/// </summary>
		public static string ConvertToJson(LogicParseResult result)
		{
			if (!result.Success)
				return $"Error: {result.ErrorMessage}";
			return JsonConvert.SerializeObject(result.ParsedTree, Formatting.Indented);
		}

		/// <summary> Serialize expression
		/// </summary>
		/// <exception cref="InvalidOperationException"></exception>
		/// <exception cref="NotSupportedException"></exception>
		public static byte[] SerializeExpression(
			string expression,
			Dictionary<string, TriggerSource> variableMappings)
		{
			// A parse failure becomes an InvalidOperationException carrying the parser's message,
			// whereas Parse itself reports errors only through its result.
			var parse = Parse(expression, variableMappings);
			if (!parse.Success)
				throw new InvalidOperationException($"Parse error: {parse.ErrorMessage}");
			var root = parse.ParsedTree;

			// Gives each mapping key a one-byte index in the dictionary's enumeration order.
			// DeserializeExpression rebuilds the same numbering, so an index has meaning only
			// together with the same mapping.
			var varIdMap = new Dictionary<string, byte>();
			byte counter = 0;
			foreach (string key in variableMappings.Keys)
				varIdMap[key] = counter++;

			var payload = new List<byte>();

			// Writes children before the node itself, which gives postfix order. With $a at index
			// 0, "$a + 2" becomes 01 00, then 02 00 00 00 40 (2.0f), then 30. A NOT node has only
			// Left, so a single operand precedes its opcode.
			void EncodeNode(LogicNode node)
			{
				// postfix
				if (node.Left != null) EncodeNode(node.Left);
				if (node.Right != null) EncodeNode(node.Right);

				switch (node.Type)
				{
					case "Reference":
						byte vid = varIdMap[node.Value];
						payload.Add((byte)Tag.Var);
						payload.Add(vid);
						break;

					case "Constant":
						{
							payload.Add((byte)Tag.Const);
							// TRUE and FALSE are stored as the floats 1 and 0, so the bytecode has
							// only one form of constant.
							float f = node.Value == "TRUE"
									? 1.0f
									: (node.Value == "FALSE" ? 0.0f : float.Parse(node.Value, CultureInfo.InvariantCulture));
							// BitConverter uses machine byte order, so the bytes are reversed on
							// big-endian machines to keep the stored form little-endian.
							byte[] bits = BitConverter.GetBytes(f);
							// little endian conversion
							if (!BitConverter.IsLittleEndian)
								Array.Reverse(bits);
							payload.AddRange(bits);
							break;
						}

					case "Operator":
					// All three node types share one opcode table keyed by the operator text.
					case "Comparison":
					case "Math":
						switch (node.Value)
						{
							case ">": payload.Add((byte)Op.Gt); break;
							case "<": payload.Add((byte)Op.Lt); break;
							case ">=": payload.Add((byte)Op.Ge); break;
							case "<=": payload.Add((byte)Op.Le); break;
							case "==": payload.Add((byte)Op.Eq); break;
							case "!=": payload.Add((byte)Op.Ne); break;
							case "OR": payload.Add((byte)Op.Or); break;
							case "XOR": payload.Add((byte)Op.Xor); break;
							case "AND": payload.Add((byte)Op.And); break;
							case "NAND": payload.Add((byte)Op.Nand); break;
							case "NOR": payload.Add((byte)Op.Nor); break;
							case "NOT": payload.Add((byte)Op.Not); break;
							case "+": payload.Add((byte)Op.Add); break;
							case "-": payload.Add((byte)Op.Sub); break;
							case "*": payload.Add((byte)Op.Mul); break;
							case "/": payload.Add((byte)Op.Div); break;
							case "%": payload.Add((byte)Op.Mod); break;
							case "^": payload.Add((byte)Op.Pow); break;
							default:
								throw new NotSupportedException($"Unknown operator '{node.Value}'");
						}
						break;

					default:
						throw new NotSupportedException($"Unsupported LogicNode.Type '{node.Type}'");
				}
			}

			EncodeNode(root);

			return payload.ToArray();
		}

		/// <summary>
		/// Rebuilds a tree from postfix bytecode with a single stack. Operand entries push leaf
		/// nodes, and each opcode pops its operands and pushes the combined node, so a well-formed
		/// stream leaves exactly one node. Truncated operands, bad indexes and unknown opcodes are
		/// reported through ErrorMessage.
		/// </summary>
		public static LogicParseResult DeserializeExpression(
			byte[] bytecode,
			Dictionary<string, TriggerSource> variableMappings)
		{
			if (bytecode == null ||
				variableMappings == null)
				return new LogicParseResult { ErrorMessage = "Null argument" };

			var varIdMap = new Dictionary<string, byte>();
			byte counter = 0;
			foreach (string key in variableMappings.Keys)
				varIdMap[key] = counter++;

			// Inverts the numbering so a stored index finds its key. An index past the last key is
			// rejected below.
			var idToName = new string[varIdMap.Count];
			foreach (var kv in varIdMap)
				idToName[kv.Value] = kv.Key;

			var stack = new Stack<LogicNode>();
			int i = 0;

			while (i < bytecode.Length)
			{
				byte op = bytecode[i++];
				// Bytes 1 and 2 are operand tags; any other byte is handled as an opcode in the
				// default branch.
				switch ((Tag)op)
				{
					case Tag.Var:
						{
							if (i >= bytecode.Length) return new LogicParseResult { ErrorMessage = "Unexpected end after Var tag" };
							byte vid = bytecode[i++];
							if (vid >= idToName.Length) return new LogicParseResult { ErrorMessage = $"Invalid varID {vid}" };
							string name = idToName[vid];
							var info = variableMappings[name];
							stack.Push(new LogicNode
							{
								Type = "Reference",
								Value = name,
								SourceObjectID = info.SourceObjectID,
								OutputLinkID = info.OutputLinkID
							});
							break;
						}
					case Tag.Const:
						{
							if (i + 4 > bytecode.Length) return new LogicParseResult { ErrorMessage = "Unexpected end in Const" };
							float f = BitConverter.ToSingle(bytecode, i);
							i += 4;
							// "G9" gives enough digits to round-trip a float, so 0.1 reads back as
							// "0.100000001" and 2.5 as "2.5". Exactly 1 and 0 become TRUE and
							// FALSE, so a numeric constant 1 in an arithmetic expression also
							// reads back as TRUE.
							string literal = f.ToString("G9", CultureInfo.InvariantCulture);
							if (literal == "1")
								literal = "TRUE";
							else if (literal == "0")
								literal = "FALSE";
							stack.Push(new LogicNode { Type = "Constant", Value = literal });
							break;
						}
					default:
						// NOT wraps the single top node in Left, matching how PopOperator builds
						// it during parsing.
						if ((Op)op == Op.Not)
						{
							if (stack.Count < 1) return new LogicParseResult { ErrorMessage = "Not enough operands for NOT" };
							var r = stack.Pop();
							stack.Push(new LogicNode { Type = "Operator", Value = "NOT", Left = r });
							break;
						}
						// The operand count is checked before the opcode is identified, so an
						// unknown byte with too few stack entries reports missing operands rather
						// than an unknown opcode.
						if (stack.Count < 2) return new LogicParseResult { ErrorMessage = "Not enough operands for binary op" };
						var right = stack.Pop();
						var left = stack.Pop();

						string? opToken = (Op)op switch
						{
							Op.And => "AND",
							Op.Or => "OR",
							Op.Xor => "XOR",
							Op.Nand => "NAND",
							Op.Nor => "NOR",

							Op.Gt => ">",
							Op.Lt => "<",
							Op.Ge => ">=",
							Op.Le => "<=",
							Op.Eq => "==",
							Op.Ne => "!=",

							Op.Add => "+",
							Op.Sub => "-",
							Op.Mul => "*",
							Op.Div => "/",
							Op.Mod => "%",
							Op.Pow => "^",

							_ => null
						};

						if (opToken is null)
							return new LogicParseResult { ErrorMessage = $"Unknown opcode 0x{op:X2}" };

						// Every binary opcode, arithmetic included, is rebuilt with Type
						// "Operator". ToInfix renders Operator and Math nodes the same way, so the
						// text form is unaffected.
						stack.Push(new LogicNode
						{
							Type = "Operator",
							Value = opToken,
							Left = left,
							Right = right
						});
						break;
				}
			}

			// Empty bytecode leaves no node, and operands without operators leave several; both
			// cases are reported as malformed.
			if (stack.Count != 1) return new LogicParseResult { ErrorMessage = "Malformed bytecode" };
			return new LogicParseResult { ParsedTree = stack.Pop() };
		}

		/// <summary>
		/// Renders the tree as text with every binary node fully parenthesized and spaced, so "$a +
		/// 1 &gt; 2" comes back as "(($a + 1) &gt; 2)", which Parse groups the same way. References
		/// regain the "$" that Parse stripped, and NOT is written as "NOT(...)".
		/// </summary>
		public static string ToInfix(LogicNode node)
		{
			if (node == null)
				return string.Empty;

			switch (node.Type)
			{
				case "Constant":
					return node.Value;

				case "Reference":
					return "$" + node.Value;

				case "Operator" when node.Value == "NOT":
					return $"NOT({ToInfix(node.Left)})";

				case "Operator":
					{
						string l = ToInfix(node.Left), r = ToInfix(node.Right);
						return $"({l} {node.Value} {r})";
					}

				case "Math":
					{
						string l = ToInfix(node.Left), r = ToInfix(node.Right);
						return $"({l} {node.Value} {r})";
					}

				case "Comparison":
					{
						string l = ToInfix(node.Left), r = ToInfix(node.Right);
						return $"({l} {node.Value} {r})";
					}

				// Any other type with a non-null Value is printed like a binary node; with a null
				// Value, only the left side is kept.
				default:
					{
						string left = ToInfix(node.Left), right = ToInfix(node.Right);

						if (node.Value is string)
							return $"({left} {node.Value} {right})";
						return left;
					}
			}
		}
	}
}

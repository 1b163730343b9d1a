/*
 * Parses arithmetic over numbers and "$name" variables into a MathNode tree with a shunting-yard
 * parser, encodes that tree as postfix bytecode and decodes it again, renders it as text, and
 * evaluates it with values typed by the user. Parse feeds tokens from Tokenize through an operator
 * stack and PopOperator, tracking whether a value is expected so that leading and repeated signs
 * can be rewritten. SerializeExpression and DeserializeExpression number variables by the
 * enumeration order of variableMappings, so both sides need identically ordered mappings.
 * EvaluateExpression collects the distinct variables, asks for each value through a dialog, then
 * computes the result recursively.
 */
using EVLAZA.PDMObjects;
using Microsoft.VisualBasic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace EVLAZA.HelperClasses
{
	/// <summary>
	/// A tree node: Constant and Reference nodes are leaves, and Operator nodes built by this file
	/// always have both children, with Left as the first operand.
	/// </summary>
	public class MathNode
	{
		public string? Type { get; set; } // "Constant", "Reference", or "Operator"
		public string? Value { get; set; } // Number, variable name, or operator symbol
		public int? SourceObjectID { get; set; }
		public int? OutputLinkID { get; set; }
		public MathNode? Left { get; set; }
		public MathNode? Right { get; set; }
	}

	/// <summary>
	/// A non-null tree means success. PopOperator also reuses this type to report the outcome of a
	/// single folding step.
	/// </summary>
	public class MathParseResult
	{
		public MathNode? ParsedTree { get; set; }
		public string? ErrorMessage { get; set; }
		public bool Success => ParsedTree != null;
	}

	public static class MathsExpressionParser
	{
		private enum Tag : byte
		{
			Var = 1,
			Const = 2,
		}

		/// <summary>
		/// Opcodes follow on from 0x10, so Sub is 0x11 and so on up to Pow at 0x14. The tags 1 and
		/// 2 stay below them.
		/// </summary>
		private enum Op : byte
		{
			Add = 0x10,
			Sub,
			Mul,
			Div,
			Pow // exponents
		}

		/// <summary>
		/// Higher numbers bind tighter. Because the fold loop in Parse uses "&gt;=", equal ranks
		/// group left to right, so "2^3^2" is (2^3)^2 and "8-3-2" is (8-3)-2.
		/// </summary>
		private static readonly Dictionary<char, int> OperatorPrecedence = new()
		{
			{ '+', 1 },
			{ '-', 1 },
			{ '*', 2 },
			{ '/', 2 },
			{ '^', 3 } // exponents
		};

		/// <summary>
		/// Runs shunting-yard with two stacks and an isStart flag that is true wherever a value is
		/// expected: at the start, after an operator and after "(". Signs seen while isStart is
		/// true are turned into binary operations, so the tree only ever has two-operand nodes. For
		/// example, "-3" becomes 0 - 3 and "2*-3" becomes 2 * (-1 * 3).
		/// </summary>
		public static MathParseResult Parse(string expression, Dictionary<string, TriggerSource> variableMappings)
		{
			try
			{
				var tokens = Tokenize(expression);
				var values = new Stack<MathNode>(); // Stack to hold nodes
				var operators = new Stack<char>(); // Stack to hold operators

				bool isStart = true; // Tracks if the current position expects a value (e.g., at startup, or after an operator)


				foreach (string token in tokens)
				{
					// Startup Minus/Plus Handling & Numbers
					if (double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out _) || isStart && token.Length > 1 && double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
					{
						values.Push(new MathNode { Type = "Constant", Value = token });
						isStart = false;
					}
					// Variables
					else if (token.StartsWith("$", StringComparison.Ordinal) && variableMappings.ContainsKey(token[1..]))
					{
						string varName = token[1..];
						var mapping = variableMappings[varName];
						values.Push(new MathNode
						{
							Type = "Reference",
							Value = varName,
							SourceObjectID = mapping.SourceObjectID,
							OutputLinkID = mapping.OutputLinkID
						});
						isStart = false;
					}
					// Operators
					else if (OperatorPrecedence.ContainsKey(token[0]))
					{
						// A sign directly after another operator becomes a multiplication by -1 or 1.
						if (isStart && operators.Count > 0 && operators.Peek() != '(' && (token[0] == '-' || token[0] == '+'))
						{
							values.Push(new MathNode { Type = "Constant", Value = token[0] == '-' ? "-1" : "1" });
							operators.Push('*');
							// isStart stays true, so the number after the sign is taken as the
							// right operand of the inserted "*".
							continue;
						}
						//this case should only happend at start
						if (isStart && (token[0] == '-' || token[0] == '+')) values.Push(new MathNode { Type = "Constant", Value = "0" } );


						// A sign at the start, or right after "(", was given a 0 left operand just
						// above, so "(-3)" becomes (0-3). Waiting operators of equal or higher
						// rank are folded before this one is pushed, and a "(" stops the loop.
						while (operators.Count > 0 && operators.Peek() != '(' && OperatorPrecedence[operators.Peek()] >= OperatorPrecedence[token[0]])
						{
							var result = PopOperator(operators, values);
							if (!result.Success) return result;
						}
						operators.Push(token[0]);
						isStart = true; // Next token expected to be a value
					}
					// Parentheses
					else if (token == "(")
					{
						operators.Push('(');
						isStart = true; // Next token expected to be a value
					}
					else if (token == ")")
					{

						while (operators.Count > 0 && operators.Peek() != '(')
						{
							var result = PopOperator(operators, values);
							if (!result.Success) return result;
						}

						if (operators.Count == 0) return new MathParseResult { ErrorMessage = "Mismatched parentheses" };
						operators.Pop(); // Remove '('
						// A closed group counts as a value, so a sign right after ")" is read as a
						// binary operator.
						isStart = false;
					}
					else
					{
						return new MathParseResult { ErrorMessage = $"Unexpected token: {token}. Variables must start with '$'." };
					}
				}

				while (operators.Count > 0)
				{
					// An unclosed "(" left on the stack is reported as mismatched instead of being
					// folded.
					if (operators.Peek() == '(') return new MathParseResult { ErrorMessage = "Mismatched parentheses" };
					var result = PopOperator(operators, values);
					if (!result.Success) return result;
				}

				// Extra operands are reported as an error, and an empty expression throws and is reported as a
				// parsing error.
				if (values.Count > 1) return new MathParseResult { ErrorMessage = "Invalid expression: Missing operator" };
				return new MathParseResult { ParsedTree = values.Pop() };
			}
			catch (Exception ex)
			{
				return new MathParseResult { ErrorMessage = $"Parsing error: {ex.Message}" };
			}
		}

		/// <summary>
		/// Folds the top operator with the two top values into an Operator node, with Right being
		/// the value pushed last, and pushes the node back. Callers reach it only with a non-"("
		/// operator on top. The returned result carries the new node only to signal success; that
		/// node is not necessarily the final root.
		/// </summary>
		private static MathParseResult PopOperator(Stack<char> operators, Stack<MathNode> values)
		{
			if (values.Count < 2) return new MathParseResult { ErrorMessage = "Invalid expression: Not enough values" };

			var right = values.Pop();
			var left = values.Pop();
			var op = operators.Pop();

			values.Push(new MathNode
			{
				Type = "Operator",
				Value = op.ToString(),
				Left = left,
				Right = right
			});
			return new MathParseResult { ParsedTree = values.Peek() };
		}

		private static List<string> Tokenize(string expression)
		{
			var tokens = new List<string>();
			// Numbers are unsigned, decimals need digits on both sides of the point, and
			// characters outside the pattern, such as spaces, are skipped. "%" is not matched, so
			// "5 % 2" tokenizes as "5", "2" and then fails with a missing-operator error.
			string pattern = @"(\d+\.\d+|\d+|\$[a-zA-Z_][a-zA-Z0-9_]*|[()+\-*/^])";
			foreach (Match match in Regex.Matches(expression, pattern))
				tokens.Add(match.Value);
			return tokens;
		}

		public static byte[] SerializeExpression(
			string expression,
			Dictionary<string, TriggerSource> variableMappings)
		{
			// Throws InvalidOperationException when parsing fails; encoding errors surface as
			// NotSupportedException.
			var parse = Parse(expression, variableMappings);
			if (!parse.Success)
				throw new InvalidOperationException($"Parse error: {parse.ErrorMessage}");
			var root = parse.ParsedTree;

			// Assigns one-byte variable indexes in dictionary enumeration order.
			// DeserializeExpression must receive a mapping that enumerates the same keys in the
			// same order.
			var varIdMap = new Dictionary<string, byte>();
			byte counter = 0;
			foreach (string key in variableMappings.Keys)
				varIdMap[key] = counter++;

			var payload = new List<byte>();

			// Operands are written before their operator. With $a at index 0, "$a * 2" becomes 01
			// 00, then 02 00 00 00 40, then 12.
			void EncodeNode(MathNode node)
			{
				// postfix traversal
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
						payload.Add((byte)Tag.Const);
						// emit 4-byte little-endian float
						byte[] bits = BitConverter.GetBytes(float.Parse(node.Value, CultureInfo.InvariantCulture));
						if (!BitConverter.IsLittleEndian)
							Array.Reverse(bits);
						payload.AddRange(bits);
						break;

					case "Operator":
						switch (node.Value)
						{
							case "+": payload.Add((byte)Op.Add); break;
							case "-": payload.Add((byte)Op.Sub); break;
							case "*": payload.Add((byte)Op.Mul); break;
							case "/": payload.Add((byte)Op.Div); break;
							case "^": payload.Add((byte)Op.Pow); break;
							default:
								throw new NotSupportedException($"Unknown operator '{node.Value}'");
						}
						break;

					default:
						throw new NotSupportedException($"Unsupported MathNode.Type '{node.Type}'");
				}
			}

			EncodeNode(root);

			return payload.ToArray();
		}

		/// <summary>
		/// Decodes the postfix stream with one stack: operand entries push leaves, and each opcode
		/// pops two nodes and pushes their parent. Truncated operands, unknown indexes and unknown
		/// opcodes are returned as ErrorMessage rather than thrown.
		/// </summary>
		public static MathParseResult DeserializeExpression(
			byte[] bytecode,
			Dictionary<string, TriggerSource> variableMappings)
		{
			if (bytecode == null || variableMappings == null)
				return new MathParseResult { ErrorMessage = "Null input to DeserializeExpression." };

			// build inverse map: ID → variable name
			var varIdMap = new Dictionary<string, byte>();
			byte counter = 0;
			foreach (string key in variableMappings.Keys)
				varIdMap[key] = counter++;

			// Inverts the numbering, so index 0 maps to the first key enumerated.
			var idToName = new string[varIdMap.Count];
			foreach (var kv in varIdMap)
				idToName[kv.Value] = kv.Key;

			// stack for building our tree
			var stack = new Stack<MathNode>();
			int i = 0;

			while (i < bytecode.Length)
			{
				byte op = bytecode[i++];

				if (op == (byte)Tag.Var)
				{
					if (i >= bytecode.Length)
						return new MathParseResult { ErrorMessage = "Unexpected end of bytecode after TAG.Var." };
					byte varId = bytecode[i++];
					if (varId >= idToName.Length)
						return new MathParseResult { ErrorMessage = $"Invalid varID {varId} in bytecode." };

					string name = idToName[varId];
					var mapping = variableMappings[name];

					var node = new MathNode
					{
						Type = "Reference",
						Value = name,
						SourceObjectID = mapping.SourceObjectID,
						OutputLinkID = mapping.OutputLinkID,
						Left = null,
						Right = null
					};
					stack.Push(node);
				}
				else if (op == (byte)Tag.Const)
				{
					if (i + 4 > bytecode.Length)
						return new MathParseResult { ErrorMessage = "Unexpected end of bytecode in TAG.Const." };
					// read 4-byte little-endian float
					uint raw = (uint)(bytecode[i]
							   | (bytecode[i + 1] << 8)
							   | (bytecode[i + 2] << 16)
							   | (bytecode[i + 3] << 24));
					i += 4;
					// GetBytes and ToSingle both use machine order, so this pair reinterprets raw
					// as a float without changing its bits.
					float f = BitConverter.ToSingle(BitConverter.GetBytes(raw), 0);
					// "G9" keeps enough digits to reproduce the same float when the text is parsed
					// again.
					string literal = f.ToString("G9", CultureInfo.InvariantCulture);
					var node = new MathNode
					{
						Type = "Constant",
						Value = literal,
						SourceObjectID = null,
						OutputLinkID = null,
						Left = null,
						Right = null
					};
					stack.Push(node);
				}
				else
				{
					// operator
					MathNode right = null!, left = null!;
					// Every byte other than the two tags is treated as a binary operator. Operands
					// are checked before the opcode is identified.
					if (stack.Count < 2)
						return new MathParseResult { ErrorMessage = "Malformed bytecode: not enough operands for operator." };
					right = stack.Pop();
					left = stack.Pop();

					string opToken = null;
					if (op == (byte)Op.Add) opToken = "+";
					else if (op == (byte)Op.Sub) opToken = "-";
					else if (op == (byte)Op.Mul) opToken = "*";
					else if (op == (byte)Op.Div) opToken = "/";
					else if (op == (byte)Op.Pow) opToken = "^";
					else
						return new MathParseResult { ErrorMessage = $"Unknown opcode 0x{op:X2}." };

					var node = new MathNode
					{
						Type = "Operator",
						Value = opToken,
						SourceObjectID = null,
						OutputLinkID = null,
						Left = left,
						Right = right
					};
					stack.Push(node);
				}
			}

			// Empty bytecode leaves no node, and operands without enough operators leave several;
			// both are reported as malformed.
			if (stack.Count != 1)
				return new MathParseResult { ErrorMessage = "Malformed bytecode: leftover values after parsing." };

			return new MathParseResult { ParsedTree = stack.Pop() };
		}

		/// <summary>
		/// Wraps every operator node in parentheses with no spaces, so "2+$a*3" renders as
		/// "(2+($a*3))", which Parse groups the same way. References regain the "$" that Parse
		/// stripped.
		/// </summary>
		public static string ToInfix(MathNode node)
		{
			if (node == null) return string.Empty;

			if (node.Type == "Constant")
				return node.Value;

			if (node.Type == "Reference")
				return "$" + node.Value;

			// operator node: recurse and re-add its parens
			string leftStr = ToInfix(node.Left);
			string rightStr = ToInfix(node.Right);
			string op = node.Value;

			return $"({leftStr}{op}{rightStr})";
		}

		/// <summary>
		/// Asks the user for each distinct variable in one dialog per variable, pre-filled with
		/// "0", then evaluates. Returns null for a null tree, for input that does not parse as a
		/// number (including the empty string a cancelled dialog returns), and whenever
		/// EvaluateMathTree returns null. Typed text is parsed with the current culture, unlike
		/// constants in the tree, which use the invariant culture.
		/// </summary>
		public static double? EvaluateExpression(MathNode node)
		{
			if (node == null)
				return null;

			// Map variables to their corresponding values
			var variables = new Dictionary<string, double>();

			// Collect all variables in the tree
			CollectVariables(node, variables);

			// Prompt user to enter values for each variable
			foreach (var variable in variables.Keys.ToList())
			{
				if (!double.TryParse(Interaction.InputBox($"Enter a value for {variable}:", "Input Required", "0"), out double value))
				{
					return null;
				}
				// The loop walks a copied key list, so this assignment does not disturb
				// enumeration.
				variables[variable] = value;
			}

			// Evaluate the expression using the variable values
			return EvaluateMathTree(node, variables);
		}

		// Helper method to collect all variables in the expression tree
		private static void CollectVariables(MathNode node, Dictionary<string, double> variables)
		{
			if (node == null)
				return;

			if (node.Type == "Reference")
			{
				// Variables are keyed by source object and output link, not by name. Two names
				// mapped to the same pair share one prompt and one value, and a repeated reference
				// is asked for only once.
				string variable = $"ObjectID {node.SourceObjectID}, OutputLinkID {node.OutputLinkID}";
				if (!variables.ContainsKey(variable))
				{
					variables[variable] = 0; // Default value
				}
			}

			// Recursively collect variables from left and right children
			CollectVariables(node.Left, variables);
			CollectVariables(node.Right, variables);
		}

		// Helper method to evaluate the expression using variable values
		private static double? EvaluateMathTree(MathNode node, Dictionary<string, double> variableValues)
		{
			if (node == null)
				return null;

			if (node.Type == "Constant")
			{
				// Constants are parsed with the invariant culture, matching how Parse and
				// DeserializeExpression produce them.
				return double.Parse(node.Value, CultureInfo.InvariantCulture);
			}

			if (node.Type == "Reference")
			{
				// Uses the same key format as CollectVariables; a reference with no entry yields
				// null.
				string variable = $"ObjectID {node.SourceObjectID}, OutputLinkID {node.OutputLinkID}";
				if (!variableValues.ContainsKey(variable))
				{
					return null;
				}
				return variableValues[variable];
			}

			// Recursively evaluate left and right subtree
			double? left = EvaluateMathTree(node.Left, variableValues);
			double? right = EvaluateMathTree(node.Right, variableValues);

			// A null from either subtree propagates up to the root, so one failed value makes the
			// whole result null.
			if (left == null || right == null)
				return null;
			// Apply the operator
			switch (node.Value)
			{
				case "+":
					return left + right;
				case "-":
					return left - right;
				case "*":
					return left * right;
				case "/":
					// Division by zero yields null rather than an infinity, the same way other
					// failures are reported.
					if (right == 0)
					{
						return null;
					}
					return left / right;
				case "^":
					// Math.Pow gives about 1.414 for 2^0.5. A negative base with a fractional
					// exponent gives NaN rather than null.
					return Math.Pow((double)left, (double)right);
				default:
					return null;
			}
		}
	}
}

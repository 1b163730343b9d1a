using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using EVLAZA.PDMObjects;   // for TriggerSource
using EVLAZA.HelperClasses; // for MathsExpressionParser and MathNode

namespace EVLAZA.HelperClasses
{
    /// <summary>
    /// Provides a tester that extracts variable references from a parsed MathNode tree,
    /// prompts the user for numeric values, and evaluates the expression.
    /// </summary>
    public static class MathsExpressionTester
    {
        /// <summary>
        /// Tests the evaluation of a maths expression by extracting variable references,
        /// prompting for values, and computing the result.
        /// </summary>
        /// <param name="expression">The original expression string.</param>
        /// <param name="variableMappings">
        /// A dictionary mapping secondary variable names (e.g., "RPM") to TriggerSource objects.
        /// These are used by the parser to validate references.
        /// </param>
        public static void TestEvaluator(string expression, Dictionary<string, TriggerSource> variableMappings)
        {
            // Parse the expression into a MathNode tree.
            MathParseResult parseResult = MathsExpressionParser.Parse(expression, variableMappings);
            if (!parseResult.Success)
            {
                MessageBox.Show("Error parsing expression: " + parseResult.ErrorMessage,
                                "Parsing Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Extract unique variable names from the parsed tree.
            HashSet<string> variableNames = ExtractVariables(parseResult.ParsedTree);

            // Prompt the user to enter a numeric value for each variable.
            Dictionary<string, double> variableValues = PromptUserForVariables(variableNames);

            try
            {
                // Evaluate the math tree with the values entered by the user.
                double? result = EvaluateMathTreeForTest(parseResult.ParsedTree, variableValues);

                // A null result means division by zero, an unknown operator or a missing operand;
                // thrown errors such as a missing variable go to the catch instead.
                if (result != null)
                {
                    string variablesInfo = string.Join("\n", variableValues.Select(kv => $"{kv.Key} = {kv.Value}"));
                    MessageBox.Show($"Expression Tested:\n{expression}\n\n" +
                                    $"Variables Used:\n{variablesInfo}\n\n" +
                                    $"Evaluation Result:\n{result.Value}",
                                    "Evaluation Result", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    MessageBox.Show("Evaluation error: Invalid computation.", "Evaluation Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Evaluation error: " + ex.Message,
                                "Evaluation Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Simple evaluator for MathNode trees using the user-entered variable values.
        /// Returns null on division by zero or an unknown operator.
        /// </summary>
        private static double? EvaluateMathTreeForTest(MathNode? node, Dictionary<string, double> variableValues)
        {
            // A compound node missing a child yields null for the whole expression, unlike the
            // logic tester, where a missing child counts as 0.
            if (node == null)
                return null;

            if (node.Type == "Constant")
                return double.Parse(node.Value, System.Globalization.CultureInfo.InvariantCulture);
            if (node.Type == "Reference")
            {
                if (variableValues.TryGetValue(node.Value, out double val))
                    return val;
                else
                    throw new KeyNotFoundException($"Variable '{node.Value}' not provided.");
            }
            var left = EvaluateMathTreeForTest(node.Left, variableValues);
            var right = EvaluateMathTreeForTest(node.Right, variableValues);
            // Any null operand makes the whole result null.
            if (!left.HasValue || !right.HasValue)
                return null;
            switch (node.Value)
            {
                case "+": return left + right;
                case "-": return left - right;
                case "*": return left * right;
                // A zero divisor returns null rather than Infinity, so 5 / 0 reports "Invalid
                // computation".
                case "/": return (right == 0 || left == null || right == null) ? null : left / right;
                // NaN and Infinity are not mapped to null: (-8)^0.5 is shown as NaN.
                case "^": return Math.Pow(left.Value, right.Value);
                // Operators outside these five, such as "%", return null.
                default: return null;
            }
        }

        /// <summary>
        /// Recursively extracts all unique variable names from the provided MathNode tree.
        /// </summary>
        /// <param name="node">The root node of the parsed expression tree.</param>
        /// <returns>A HashSet of variable names (e.g., "CoolantTemp", "RPM").</returns>
        private static HashSet<string> ExtractVariables(MathNode? node)
        {
            HashSet<string> variables = new HashSet<string>();
            if (node == null)
                return variables;

            if (node.Type == "Reference" && !string.IsNullOrEmpty(node.Value))
            {
                variables.Add(node.Value);
            }

            variables.UnionWith(ExtractVariables(node.Left));
            variables.UnionWith(ExtractVariables(node.Right));
            return variables;
        }

        /// <summary>
        /// Prompts the user for a numeric value for each variable in the provided set.
        /// </summary>
        /// <param name="variables">A HashSet of variable names.</param>
        /// <returns>A dictionary mapping each variable name to its user-entered numeric value.</returns>
        private static Dictionary<string, double> PromptUserForVariables(HashSet<string> variables)
        {
            // Case-sensitive default comparer, so every name in the set gets its own entry,
            // matching the lookups made in the evaluator.
            Dictionary<string, double> values = new Dictionary<string, double>();
            foreach (string variable in variables)
            {
                bool valid = false;
                double value = 0;
                while (!valid)
                {
                    // Cancel returns an empty string, which fails to parse, so the loop asks
                    // again; input is parsed in the current culture, while constants are parsed
                    // invariantly.
                    string input = Interaction.InputBox($"Enter value for {variable}:", "Variable Input", "0");
                    if (double.TryParse(input, out value))
                    {
                        valid = true;
                    }
                    else
                    {
                        MessageBox.Show($"Invalid input for {variable}. Please enter a numeric value.",
                                        "Input Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
                values[variable] = value;
            }
            return values;
        }

        /// <summary>
        /// Evaluates a MathNode tree through MathsExpressionParser.EvaluateExpression.
        /// </summary>
        /// <param name="node">The root node of the MathNode tree.</param>
        /// <param name="variableValues">
        /// A dictionary mapping variable names to their user-provided numeric values.
        /// </param>
        /// <returns>The result returned by the parser's evaluator.</returns>
        private static double? EvaluateMathTree(MathNode? node, Dictionary<string, double> variableValues)
        {
            return MathsExpressionParser.EvaluateExpression(node);
        }
    }
}

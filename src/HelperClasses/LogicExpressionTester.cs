/*
 * Runs an interactive test of a logic expression. The expression is parsed with
 * LogicExpressionParser, the distinct Reference names are taken from the tree, and the user types
 * a number for each in an input box. The tree is then evaluated recursively, and the result or
 * error appears in a message box. Every value is a double, with 0 as false and any other value as
 * true, so logic, comparison and arithmetic operators can mix in one tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using EVLAZA.PDMObjects;
using EVLAZA.HelperClasses;

namespace EVLAZA.HelperClasses
{
    public static class LogicExpressionTester
    {
        // Test the logic evaluator by passing in a user expression and its variable mappings.
        public static void TestEvaluator(string expression, Dictionary<string, TriggerSource> variableMappings)
        {
            // Parse the expression into a logic tree.
            LogicParseResult parseResult = LogicExpressionParser.Parse(expression, variableMappings);
            // When parsing fails, the method returns before any prompt is shown.
            if (!parseResult.Success)
            {
                MessageBox.Show("Error parsing expression: " + parseResult.ErrorMessage,
                                "Parsing Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Extract unique variable names from the parsed tree.
            HashSet<string> variableNames = ExtractVariables(parseResult.ParsedTree);

            // Prompt the user to enter a value for each variable.
            Dictionary<string, double> variableValues = PromptUserForVariables(variableNames);

            // Errors thrown during evaluation, such as a missing variable, division by zero, an
            // unknown operator or an unparsable constant, are caught here and shown as messages.
            try
            {
                // Evaluate the logic tree.
                double result = EvaluateLogicTree(parseResult.ParsedTree, variableValues);
                // Arithmetic results are reported as truth values too: a result of 7 or of 0.5
                // shows "1 (TRUE)".
                string resultString = (result != 0) ? "1 (TRUE)" : "0 (FALSE)";

                // Build a summary message.
                string variablesInfo = string.Join("\n", variableValues.Select(kv => $"{kv.Key} = {kv.Value}"));
                MessageBox.Show($"Expression Tested:\n{expression}\n\n" +
                                $"Variables Used:\n{variablesInfo}\n\n" +
                                $"Evaluation Result:\n{resultString}",
                                "Evaluation Result",
                                MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Evaluation error: " + ex.Message,
                                "Evaluation Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        // Recursively extract unique variable names (Reference nodes) from the tree.
        private static HashSet<string> ExtractVariables(LogicNode? node)
        {
            // Each call builds its own set and merges the sets from its children, so a name used
            // several times is kept once.
            HashSet<string> vars = new HashSet<string>();
            if (node == null)
                return vars;

            if (node.Type == "Reference" && !string.IsNullOrEmpty(node.Value))
            {
                vars.Add(node.Value);
            }

            vars.UnionWith(ExtractVariables(node.Left));
            vars.UnionWith(ExtractVariables(node.Right));
            return vars;
        }

        // Loop through the needed unique variables and prompt the user for a value for each.
        private static Dictionary<string, double> PromptUserForVariables(HashSet<string> variables)
        {
            // Use case-insensitive key comparison.
            Dictionary<string, double> values = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase);

            // The names come from a case-sensitive set but go into a case-insensitive dictionary,
            // so "Rpm" and "RPM" are both asked for and only the later answer is kept.
            foreach (string variable in variables)
            {
                bool valid = false;
                double value = 0;
                while (!valid)
                {
                    // Cancel makes InputBox return an empty string, which fails TryParse, so the
                    // loop asks again until it gets a number. Input is parsed with the current
                    // culture.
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

        // Simple logic evaluator for Boolean expressions.
        // A numeric value of 0 is FALSE and non-zero is TRUE.
        private static double EvaluateLogicTree(LogicNode? node, Dictionary<string, double> variableValues)
        {
            // The null case throws instead of giving 0, so a malformed tree is reported as an
            // error.
            if (node == null)
                throw new InvalidOperationException("Invalid logic tree");

            // Leaf: constant or variable.
            if (node.Type == "Constant")
            {
                // Only the exact upper-case words map to 1 and 0. Any other constant is parsed as
                // an invariant-culture number such as "1.5".
                if (node.Value == "TRUE")
                    return 1;
                if (node.Value == "FALSE")
                    return 0;
                return double.Parse(node.Value, System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (node.Type == "Reference" && !string.IsNullOrEmpty(node.Value))
            {
                // The lookup ignores case because the values dictionary was built with
                // OrdinalIgnoreCase.
                if (variableValues.TryGetValue(node.Value, out double v))
                    return v;
                else
                    throw new KeyNotFoundException($"Variable '{node.Value}' not provided.");
            }

            // Compound nodes: Evaluate left and right subtrees.
            double left = node.Left != null ? EvaluateLogicTree(node.Left, variableValues) : 0;
            // A missing child counts as 0. That is how NOT works: it reads only left and ignores
            // right.
            double right = node.Right != null ? EvaluateLogicTree(node.Right, variableValues) : 0;

            string op = node.Value;
            switch (op)
            {
                case "AND":
                    // Comparisons and logic operators return 1 or 0, so a result can be fed into
                    // arithmetic: (A > B) + 1 gives 2 when A is larger.
                    return (left != 0 && right != 0) ? 1 : 0;
                case "OR":
                    return (left != 0 || right != 0) ? 1 : 0;
                case "XOR":
                    // XOR compares truthiness, not bits: 2 XOR 3 gives 0 because both sides are
                    // non-zero.
                    return ((left != 0) ^ (right != 0)) ? 1 : 0;
                case "NAND":
                    return !(left != 0 && right != 0) ? 1 : 0;
                case "NOR":
                    return !(left != 0 || right != 0) ? 1 : 0;
                case "NOT":
                    return (left == 0) ? 1 : 0;
                case "==":
                    // This is exact floating-point equality, so 0.1 + 0.2 == 0.3 gives 0.
                    return (left == right) ? 1 : 0;
                case "!=":
                    return (left != right) ? 1 : 0;
                case ">":
                    return (left > right) ? 1 : 0;
                case "<":
                    return (left < right) ? 1 : 0;
                case ">=":
                    return (left >= right) ? 1 : 0;
                case "<=":
                    return (left <= right) ? 1 : 0;
                case "+":
                    return (left + right);
                case "-":
                    return (left - right);
                case "*":
                    return (left * right);
                case "/":
                    // Without this check, double division would give Infinity or NaN and not an
                    // error.
                    if (right == 0)
                        throw new DivideByZeroException("Division by zero.");
                    return (left / right);
                case "%":
                    // There is no zero check here: 5 % 0 gives NaN, which is not 0 and so is
                    // reported as TRUE.
                    return (left % right);
                case "^":
                    // Here "^" means power, not XOR: 2 ^ 3 gives 8.
                    return Math.Pow(left, right);
                default:
                    throw new InvalidOperationException($"Unknown operator: {op}");
            }
        }
    }
}

/*
 * Evaluates wizard expressions by substituting {key} placeholders from a context dictionary and
 * passing the resulting text to DataTable.Compute. Text that looks like a comparison or a boolean
 * goes through EvaluateBoolean, anything else goes through EvaluateMath, and EvaluateBool turns
 * either result into a bool. Errors are swallowed: a failed math expression yields 0 and a failed
 * boolean one yields false, apart from a plain-text fallback for ==.
 */
using System;
using System.Data;
using System.Globalization;
using System.Collections.Generic;

namespace EVLAZA.UI.CircuitBuilder.Dynamic
{
    /// <summary>
    /// Minimalist evaluator for basic math and boolean expressions in the Dynamic Wizard.
    /// </summary>
    public static class WizardLogicEvaluator
    {
        public static object Evaluate(string expression, Dictionary<string, object> context)
        {
            // An empty expression counts as true, so callers treat a missing condition as
            // satisfied.
            if (string.IsNullOrWhiteSpace(expression)) return true;

            string resolved = expression;
            foreach (var kv in context)
            {
                // Null values become "0"; numbers use the invariant culture, so 1.5 stays "1.5"
                // whatever the locale.
                string val = kv.Value == null ? "0" : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                // bool.ToString gives "True" or "False"; lowering it matches the true/false words
                // checked below.
                if (kv.Value is bool b) val = b.ToString().ToLower();
                resolved = resolved.Replace($"{{{kv.Key}}}", val);
            }

            // Check for boolean comparison operators
            if (resolved.Contains("==") || resolved.Contains(">") || resolved.Contains("<") || resolved.Contains("true") || resolved.Contains("false"))
            {
                return EvaluateBoolean(resolved);
            }

            return EvaluateMath(resolved);
        }

        public static bool EvaluateBool(string condition, Dictionary<string, object> context)
        {
            if (string.IsNullOrWhiteSpace(condition)) return true;
            var val = Evaluate(condition, context);
            if (val is bool b) return b;
            // Non-bool results count only if their text is "true", so a numeric 1 yields false.
            return val.ToString().ToLower() == "true";
        }

        private static object EvaluateMath(string expression)
        {
            try {
                var dataTable = new DataTable();
                object result = dataTable.Compute(expression, null);
                return result;
            } catch {
                return 0;
            }
        }

        private static bool EvaluateBoolean(string expression)
        {
            try {
                var dataTable = new DataTable();
                var result = dataTable.Compute(expression, null);
                if (result is bool b) return b;
                return false;
            } catch {
                // Manually handle == as a plain text comparison
                if (expression.Contains("=="))
                {
                    // Only the first two pieces around == are compared, as trimmed strings: "abc
                    // == abc" gives true, but "1.0 == 1" gives false.
                    var parts = expression.Split(new[] { "==" }, StringSplitOptions.None);
                    var left = parts[0].Trim();
                    var right = parts[1].Trim();

                    return left == right;
                }
                return false;
            }
        }
    }
}

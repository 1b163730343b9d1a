/*
 * Evaluates the simulation's transfer-function curves and its maths and logic expressions.
 * Expressions are parsed into trees by MathsExpressionParser or LogicExpressionParser and then
 * walked recursively. References in a tree are resolved through a caller-supplied reader, or by
 * default through the application repository. Failures never throw here. An empty expression, a
 * parse failure, an unknown operator or a division by a near-zero value all evaluate to 0.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using EVLAZA.HelperClasses;
using EVLAZA.PDMObjects;

namespace EVLAZA.Core.Simulation;

public static class SimulationExpressionEvaluator
{
    public static float EvaluateTransferFunction(TransferFunction transferFunction, float input)
    {
        // With no usable curve the input passes through unchanged.
        if (transferFunction?.InputArray == null || transferFunction.OutputArray == null ||
            transferFunction.InputArray.Count == 0 || transferFunction.OutputArray.Count == 0)
        {
            return input;
        }

        // Zip stops at the shorter array, so extra points in either array are ignored. The points
        // are then sorted by input value.
        var points = transferFunction.InputArray
            .Zip(transferFunction.OutputArray, (x, y) => new { X = x, Y = y })
            .OrderBy(p => p.X)
            .ToList();

        // Inputs outside the curve take the nearest end point's output rather than extrapolating.
        if (input <= points[0].X)
        {
            return points[0].Y;
        }

        if (input >= points[^1].X)
        {
            return points[^1].Y;
        }

        // Linear interpolation inside the segment that holds the input. Example: points (0,0) and
        // (10,100) with input 2.5 give t 0.25 and output 25.
        for (var i = 1; i < points.Count; i++)
        {
            if (input <= points[i].X)
            {
                var p1 = points[i - 1];
                var p2 = points[i];
                var range = p2.X - p1.X;
                // Two points with the same input value would divide by zero, so the later point's
                // output is used.
                if (Math.Abs(range) < 0.0001f)
                {
                    return p2.Y;
                }

                var t = (input - p1.X) / range;
                return p1.Y + ((p2.Y - p1.Y) * t);
            }
        }

        // Reached only when no comparison holds, for example a NaN input, which then yields the
        // last output.
        return points[^1].Y;
    }

    public static float EvaluateMathExpression(
        string expression,
        IReadOnlyDictionary<string, TriggerSource> mappings,
        Func<int, int, float> readLinkValue = null)
    {
        if (string.IsNullOrWhiteSpace(expression))
        {
            return 0f;
        }

        // Copies the read-only mapping into a concrete dictionary for the parser.
        var canonicalMappings = mappings.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        var parseResult = MathsExpressionParser.Parse(expression, canonicalMappings);
        if (!parseResult.Success)
        {
            return 0f;
        }

        return (float)EvaluateMathNode(parseResult.ParsedTree, readLinkValue ?? ReadLinkValue);
    }

    public static float EvaluateLogicExpression(
        string expression,
        IReadOnlyDictionary<string, TriggerSource> mappings,
        Func<int, int, float> readLinkValue = null)
    {
        if (string.IsNullOrWhiteSpace(expression))
        {
            return 0f;
        }

        var canonicalMappings = mappings.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        var parseResult = LogicExpressionParser.Parse(expression, canonicalMappings);
        // The logic result is reduced to 1 or 0, with any value of at least 0.5 counting as true.
        return parseResult.Success && EvaluateLogicNode(
                parseResult.ParsedTree,
                readLinkValue ?? ReadLinkValue) >= 0.5d
            ? 1f
            : 0f;
    }

    /// <summary>
    /// Constants and references are leaves. Every other node is a binary operator applied to its
    /// evaluated children.
    /// </summary>
    private static double EvaluateMathNode(MathNode node, Func<int, int, float> readLinkValue)
    {
        if (node == null)
        {
            return 0d;
        }

        if (node.Type == "Constant")
        {
            return ParseConstant(node.Value);
        }

        if (node.Type == "Reference")
        {
            // Goes through the three-argument helper, so a reference missing either ID reads as 0.
            return ReadLinkValue(node.SourceObjectID, node.OutputLinkID, readLinkValue);
        }

        var left = EvaluateMathNode(node.Left, readLinkValue);
        var right = EvaluateMathNode(node.Right, readLinkValue);
        return node.Value switch
        {
            "+" => left + right,
            "-" => left - right,
            "*" => left * right,
            "/" => Math.Abs(right) < 1e-6 ? 0d : left / right,
            "^" => Math.Pow(left, right),
            _ => 0d
        };
    }

    private static double EvaluateLogicNode(LogicNode node, Func<int, int, float> readLinkValue)
    {
        if (node == null)
        {
            return 0d;
        }

        if (node.Type == "Constant")
        {
            return ParseConstant(node.Value);
        }

        if (node.Type == "Reference")
        {
            return ReadLinkValue(node.SourceObjectID, node.OutputLinkID, readLinkValue);
        }

        // NOT takes only the left child.
        if (node.Value == "NOT")
        {
            return !(EvaluateLogicNode(node.Left, readLinkValue) >= 0.5d) ? 1d : 0d;
        }

        // Comparisons and gates return 1 or 0 so they can nest. The gates treat any value of at
        // least 0.5 as true. Arithmetic operators are allowed in logic trees too.
        var left = EvaluateLogicNode(node.Left, readLinkValue);
        var right = EvaluateLogicNode(node.Right, readLinkValue);
        return node.Value switch
        {
            ">" => left > right ? 1d : 0d,
            "<" => left < right ? 1d : 0d,
            ">=" => left >= right ? 1d : 0d,
            "<=" => left <= right ? 1d : 0d,
            "==" => Math.Abs(left - right) < 0.0001d ? 1d : 0d,
            "!=" => Math.Abs(left - right) >= 0.0001d ? 1d : 0d,
            "AND" => left >= 0.5d && right >= 0.5d ? 1d : 0d,
            "OR" => left >= 0.5d || right >= 0.5d ? 1d : 0d,
            "XOR" => left >= 0.5d ^ right >= 0.5d ? 1d : 0d,
            "NAND" => left >= 0.5d && right >= 0.5d ? 0d : 1d,
            "NOR" => left >= 0.5d || right >= 0.5d ? 0d : 1d,
            "+" => left + right,
            "-" => left - right,
            "*" => left * right,
            "/" => Math.Abs(right) < 1e-6 ? 0d : left / right,
            "%" => Math.Abs(right) < 1e-6 ? 0d : left % right,
            "^" => Math.Pow(left, right),
            _ => 0d
        };
    }

    /// <summary>
    /// TRUE and FALSE match in any case. Other text is read as an invariant-culture number, so
    /// "1,5" fails and gives 0.
    /// </summary>
    private static double ParseConstant(string value)
    {
        if (string.Equals(value, "TRUE", StringComparison.OrdinalIgnoreCase))
        {
            return 1d;
        }

        if (string.Equals(value, "FALSE", StringComparison.OrdinalIgnoreCase))
        {
            return 0d;
        }

        return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var parsed)
            ? parsed
            : 0d;
    }

    private static float ReadLinkValue(int? sourceObjectId, int? outputLinkId, Func<int, int, float> readLinkValue)
    {
        return sourceObjectId.HasValue && outputLinkId.HasValue
            ? readLinkValue(sourceObjectId.Value, outputLinkId.Value)
            : 0f;
    }

    /// <summary>
    /// Looks the source up in the application-wide repository. A missing object or a null output
    /// value reads as 0.
    /// </summary>
    private static float ReadLinkValue(int sourceObjectId, int outputLinkId)
    {
        var source = PDMApplicationCoordinator.Instance.Repository.GetById(sourceObjectId);
        return source?.GetOutputValue(outputLinkId) ?? 0f;
    }
}

namespace EVLAZA.UI.Helpers;

/// <summary>
/// This class can parse a string containing a math function of format [op][value] 
/// and can perform this operation to given operand. String can be [op][value][op][value]...
/// but operators will not be referenced to each other. Can not use brackets, square roots, powers.
/// </summary>
public class StringMaths
{

    /// <summary>
    /// Several inputs parse to Empty: an empty string, a lone operator, an unknown operator, an
    /// unparsable number, a percent on "*", "/" or "=".
    /// </summary>
    private enum MathOperation { Empty, Add, Subtract, Multiply, Divide, Constant };
    private float operand;
    private MathOperation operation;

    public bool Valid
    {
        get { return operation != MathOperation.Empty; }
    }

    private MathOperation GetOp(string raw)
    {
        // This check also stops an empty string from being indexed. A lone operator such as "+"
        // has no value and is invalid.
        if (raw.Length <= 1)
            return MathOperation.Empty;

        switch (raw.ToCharArray()[0])
        {
            case '+': return MathOperation.Add;
            case '-': return MathOperation.Subtract;
            case '*': return MathOperation.Multiply;
            case '/': return MathOperation.Divide;
            case '=': return MathOperation.Constant;
            default: return MathOperation.Empty;
        }
    }

    private void ProcessPercentageReq()
    {

        // We can not just simply add 50% to original, 50% should be added to 100% of original
        // Original = 1000
        // Step 1: convert 50% to 1.5 => Original*1.5=1500
        // Step 2: convert -70% to 0.3 => Original*0.3=300
        switch (operation)
        {
            // Only "+" and "-" take a percentage. "+10%" on 200 gives operand 1.1 and a result of
            // 220. "-70%" on 1000 gives operand 0.3 and a result of 300.
            case MathOperation.Add:
                operand = 1.0f + operand / 100.0f;
                operation = MathOperation.Multiply;
                break;
            case MathOperation.Subtract:
                operand = 1.0f - operand / 100.0f;
                operation = MathOperation.Multiply;
                break;
            default:
                operation = MathOperation.Empty;
                break;
        }
    }

    /// <summary>
    /// Only one operator and value parse. "+5+3" fails TryParse and leaves the instance invalid. A
    /// null string throws at Trim.
    /// </summary>
    public StringMaths(string raw)
    {
        raw = raw.Trim();

        /* First must determine the kind of operation. */
        operation = GetOp(raw);

        if (operation != MathOperation.Empty)
        {
            /* Remove operator */
            raw = raw.Substring(1);

            /* Check if percentage request */
            if (raw.Contains('%'))
            {
                /* remove '%' symbol, we then parse the number. */
                raw = raw.Replace("%", "");

                // float.TryParse follows the current culture, so the decimal separator depends on
                // system settings.
                if (float.TryParse(raw, out operand))
                {
                    // Convert percentage requests to mathematical number
                    ProcessPercentageReq();
                }
                else
                    operation = MathOperation.Empty; // That means parsing failed
            }
            else
            {
                /* No percentage request in string. Just parse the floating point number */
                if (!float.TryParse(raw, out operand))
                    operation = MathOperation.Empty;
            }

        }
    }

    /// <summary>
    /// Afterwards ApplyOp returns its argument unchanged and Valid is false.
    /// </summary>
    public void Cancel()
    {
        operation = MathOperation.Empty;
    }

    public float ApplyOp(float original)
    {

        float retval = original;

        switch (operation)
        {
            case MathOperation.Empty:
                retval = original;
                break;
            case MathOperation.Add:
                retval = operand + original;
                break;
            case MathOperation.Subtract:
                retval = original - operand;
                break;
            case MathOperation.Multiply:
                retval = operand * original;
                break;
            case MathOperation.Divide:
                // Float division by zero gives infinity or NaN rather than throwing.
                retval = original / operand;
                break;
            case MathOperation.Constant:
                retval = operand;
                break;
            default:
                retval = original;
                break;
        }

        return retval;
    }
}

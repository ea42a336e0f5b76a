/*
 * Declares evaluation of an expression against an object argument array, yielding a decimal.
 */
namespace CameraCompanion.Common.UI.Converters.MathConverters.Private
{
    internal interface IExpression
    {
        decimal Eval(object[] args);
    }
}

namespace Lorsalix.App.DALI.Common
{
    /// <summary>
    /// The MEF contract of a test step result (DaliTestResult).
    /// </summary>
    public interface IDaliTestResult
    {
    }
}

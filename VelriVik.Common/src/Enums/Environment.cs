/*
 * Two environment values; by default QA is 0 and Production is 1.
 */
namespace VelriVik.Common.Enums
{
    public enum Environment
    {
        QA,
        Production,
    }
}

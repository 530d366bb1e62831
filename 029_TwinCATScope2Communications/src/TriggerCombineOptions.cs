/*
 * Holds the combine option of a trigger set: AND is 0, OR is 1.
 */
namespace TwinCAT.Scope2.Communications
{
    public enum TriggerCombineOptions
    {
        AND = 0,
        OR
    }
}

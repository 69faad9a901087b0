/*
 * Lists the value kinds a timeline parameter variable can hold.
 */
namespace ProgrammableTimeline.Core.Parameter
{
    public enum VariableType
    {
        Int,
        Float,
        Double,
        String,
        Bool,
        Object,
    }
}

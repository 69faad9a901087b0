namespace Core.Repeater
{
    public interface ISortable
    {
        /// <summary>
        /// Returns the value to sort by for the given key.
        /// </summary>
        long SortOrder(int key);
    }

    public interface IFilterable
    {
        /// <summary>
        /// Returns true to keep the item for the given key.
        /// </summary>
        bool Filter(int key);
    }
}

/*
 * Row data for one failure-list entry: the item's name and its full path.
 */
namespace SecureDeleteBackground
{
    class DeletedFailItem
    {
        public string Name { get; set; }
        public string Path { get; set; }
    }
}

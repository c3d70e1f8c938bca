/*
 * Empty public class in the CloudPhotoClient namespace, with no members.
 */
namespace CloudPhotoClient
{
    public class EmptyPlaceholder
    {
    }
}

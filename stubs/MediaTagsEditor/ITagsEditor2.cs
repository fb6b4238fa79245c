// Stand-in for the tags-editor component's ITagsEditor2: saving the opened file's picture.
namespace AlnoZa.MediaTagsEditor
{
    public interface ITagsEditor2
    {
        string SaveAttachedPictureToFile(string fileName, bool overwrite);
    }
}

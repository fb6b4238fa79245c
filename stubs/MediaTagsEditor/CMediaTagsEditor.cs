// Stand-in for the tags-editor component's CMediaTagsEditor, the interface type of its editor object.
namespace AlnoZa.MediaTagsEditor
{
    public interface CMediaTagsEditor : ITagsEditor
    {
    }
}

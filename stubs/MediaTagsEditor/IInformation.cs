// Stand-in for the tags-editor component's IInformation: its licence check.
namespace AlnoZa.MediaTagsEditor
{
    public interface IInformation
    {
        void Subscribe(string key);
    }
}

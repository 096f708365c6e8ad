/*
 * Reply from an upload: stored path in FileName, plus the name and content type sent.
 */
namespace gardenor.lims.filemanagement.Files;

public class FileUploadDto
{
    public bool Result { get; set; }
    public string FileName { get; set; }
    public string OriginalName { get; set; }
    public string ContentType { get; set; }
}

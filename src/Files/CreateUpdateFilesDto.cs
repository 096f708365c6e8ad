/*
 * Input shape used for both creating and updating a file record.
 */
namespace gardenor.lims.filemanagement.Files;

public class CreateUpdateFilesDto
{
    public string Code { get; set; }
    public string Description { get; set; }
    public string FilePath { get; set; }
    public string ContentType { get; set; }
}

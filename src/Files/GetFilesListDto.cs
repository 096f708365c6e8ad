/*
 * Optional filters for listing file records: a time range, a set of Ids, and description or code
 * text.
 */
using System;

namespace gardenor.lims.filemanagement.Files;

public class GetFilesListDto
{
    public DateTime? DatetimeFrom { get; set; }
    public DateTime? DatetimeTo { get; set; }
    public Guid[] Ids { get; set; }
    public string Description { get; set; }
    public string Code { get; set; }
}

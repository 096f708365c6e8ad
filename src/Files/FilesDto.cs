/*
 * A file record as callers receive it: the Guid Id plus the same four text fields as the entity.
 */
using System;
using Volo.Abp.Application.Dtos;

namespace gardenor.lims.filemanagement.Files;

public class FilesDto : EntityDto<Guid>
{
    public string Code { get; set; }
    public string Description { get; set; }
    public string FilePath { get; set; }
    public string ContentType { get; set; }
}

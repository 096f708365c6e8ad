/*
 * Stored file record: four text fields, with Id and a creation time coming from the audited base
 * class.
 */
using System;
using Volo.Abp.Domain.Entities;

namespace gardenor.lims.filemanagement.Files;

public class FilesEntity : AuditedAggregateRoot<Guid>
{
    public string Code { get; set; }
    public string Description { get; set; }
    public string FilePath { get; set; }
    public string ContentType { get; set; }
}

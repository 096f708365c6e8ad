/*
 * Command-line demo run on argument pairs of file path and content type. Each file is uploaded,
 * recorded with its original name as Code and its stored path as FilePath, then downloaded again
 * by the new Id and printed with its byte count.
 */
using gardenor.lims.filemanagement;
using gardenor.lims.filemanagement.Files;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Volo.Abp.Content;

using var application = AbpApplicationFactory.Create<filemanagementApplicationModule>();
application.Initialize();
Directory.CreateDirectory("./Uploads");
var files = application.ServiceProvider.GetRequiredService<IFilesAppService>();
// An odd argument count leaves a last chunk of one item, whose pair[1] throws.
foreach (var pair in args.Chunk(2))
{
    using var stream = File.OpenRead(pair[0]);
    var upload = await files.Upload(new RemoteStreamContent(stream, Path.GetFileName(pair[0]), pair[1]));
    var (file, bytes) = await files.DownloadFile((await files.CreateAsync(new()
        { Code = upload.OriginalName, Description = pair[0], FilePath = upload.FileName, ContentType = upload.ContentType })).Id);
    Console.WriteLine($"{file.Id} {file.Code} {file.ContentType} {file.FilePath} {bytes.Length}");
}

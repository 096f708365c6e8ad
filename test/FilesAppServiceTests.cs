/*
 * Runs the real module with its ABP services. Each test instance builds its own application,
 * configured with one tenant, so records do not carry over between tests, while the Uploads folder
 * on disk is shared. The tests drive the file service through create, get, update, delete, list
 * filters, upload, download and tenant-specific upload folders.
 */
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Volo.Abp.Content;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;
using Xunit;

namespace gardenor.lims.filemanagement.Files.Tests;

public class FilesAppServiceTests
{
    private static readonly Guid TenantId = Guid.NewGuid();
    private readonly IServiceProvider _services;
    private readonly IFilesAppService _files;

    public FilesAppServiceTests()
    {
        // These keys become the first entry of the Tenants section that the tenant store reads, so
        // TenantId is a known tenant named t followed by its Guid.
        var application = AbpApplicationFactory.Create<filemanagementApplicationModule>(options =>
            options.Configuration.CommandLineArgs = [$"Tenants:0:Id={TenantId}", $"Tenants:0:Name=t{TenantId}"]);
        application.Initialize();
        Directory.CreateDirectory("./Uploads");
        _services = application.ServiceProvider;
        _files = _services.GetRequiredService<IFilesAppService>();
    }

    /// <summary>
    /// Creates a record with Description set to code plus " notes" and returns its Id; FilePath
    /// stays null unless a path is given.
    /// </summary>
    private async Task<Guid> CreateAsync(string code, string path = null) => (await _files.CreateAsync(
        new() { Code = code, Description = code + " notes", FilePath = path, ContentType = "text/csv" })).Id;

    [Fact]
    public async Task CreateGetUpdateDelete()
    {
        var id = await CreateAsync("a");
        await _files.UpdateAsync(id, new() { Code = "b" });
        Assert.Equal("b", (await _files.GetAsync(id)).Code);
        await _files.DeleteAsync(id);
        // After the delete, GetAsync must throw EntityNotFoundException rather than return null.
        await Assert.ThrowsAsync<EntityNotFoundException>(() => _files.GetAsync(id));
    }

    [Fact]
    public async Task EachFilterNarrowsTheList()
    {
        var alpha = await CreateAsync("Alpha");
        // Taken between the two creations, so Alpha's creation time falls before this value and
        // Beta's after it, which the two date filters split on.
        var between = DateTime.Now;
        var beta = await CreateAsync("Beta");
        async Task<Guid[]> ListAsync(GetFilesListDto input) => (await _files.GetListAsync(input)).Select(f => f.Id).ToArray();
        Assert.Equal([beta], await ListAsync(new() { DatetimeFrom = between }));
        Assert.Equal([alpha], await ListAsync(new() { DatetimeTo = between }));
        Assert.Equal([alpha], await ListAsync(new() { Ids = [alpha] }));
        // " bET " must find Beta, so the code filter is expected to trim the text and ignore case.
        Assert.Equal([beta], await ListAsync(new() { Code = " bET " }));
        // "ALPHA NO" must match "Alpha notes", a part of the description in another case.
        Assert.Equal([alpha], await ListAsync(new() { Description = "ALPHA NO" }));
        // A blank Code is expected to be ignored, and Guid.Empty, which no record has, adds
        // nothing to the Id set.
        Assert.Equal([alpha], await ListAsync(new() { Code = " ", Ids = [Guid.Empty, alpha] }));
    }

    [Fact]
    public async Task UploadDownloadAndDescribe()
    {
        Task<FileUploadDto> UploadAsync() => _files.Upload(new RemoteStreamContent(new MemoryStream([1, 2]), "a", "text/csv"));
        var upload = await UploadAsync();
        // Expects ./Uploads/ followed by 36 word or dash characters (the text length of a Guid)
        // and then .blob.
        Assert.Matches(@"^\./Uploads/[\w-]{36}\.blob$", upload.FileName);
        // Paths that leave ./Uploads, through .. or through a sibling folder that shares the
        // prefix, must not download and must throw EntityNotFoundException instead.
        foreach (var outside in new[] { await CreateAsync("a", "./Uploads/../a"), await CreateAsync("a", "./UploadsX/a") })
            await Assert.ThrowsAsync<EntityNotFoundException>(() => _files.DownloadFile(outside));
        var id = await CreateAsync("a", upload.FileName);
        Assert.Equal([1, 2], (await _files.DownloadFile(id)).Item2);
        Assert.Equal(upload.FileName, await _files.GetFilePathAsync(id));
        // Guid.Empty has no record, so only the real Id appears in the map, and an empty Id array
        // gives an empty map.
        Assert.Equal(new Dictionary<Guid, string> { [id] = "text/csv" }, await _files.GetFilesContentTypeAsync([Guid.Empty, id]));
        Assert.Empty(await _files.GetFilesContentTypeAsync([]));
        // Inside this scope the current tenant is TenantId, so the upload goes to a folder named
        // after that tenant; disposing the scope restores the previous tenant.
        using (_services.GetRequiredService<ICurrentTenant>().Change(TenantId))
            upload = await UploadAsync();
        Assert.StartsWith($"./Uploads/t{TenantId}/", upload.FileName);
        Assert.Equal([1, 2], (await _files.DownloadFile(await CreateAsync("a", upload.FileName))).Item2);
    }
}

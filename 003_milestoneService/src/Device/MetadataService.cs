namespace milestoneService.Device
{
    /// <summary>Reads a channel's metadata from the camera for FenlaNixMipDriver. Not written yet (its own issue).</summary>
    public class MetadataService { }
}

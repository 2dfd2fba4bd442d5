/// <summary>
/// Groups seven string fields that describe a conversion, such as its status, media source and
/// campaign.
/// </summary>
public struct AFDataConversion
{
    public string af_status;
    public string media_source;
    public string is_fb;
    public string campaign;
    public string af_sub1;
    public string adset;
    public string adgroup;
}

/*
 * Settings that carry a settable version value.
 */
namespace BradeLia.XMLSettings
{
    public interface ISettingsXML
    {
        BRADELIA_Version SettingsVersion { get; set; }
    }
}

/*
 * Color mapping choices: None, by Service, or by Section, with None as the default zero value.
 */
namespace SydeNor.Data
{
    public enum ColorMappingMode
    {
        None,
        Service,
        Section
    }
}

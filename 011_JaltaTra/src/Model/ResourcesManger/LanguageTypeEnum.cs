/*
 * Language choices with implicit values from zh_CN = 0 to vietnam = 4, so reordering the members
 * renumbers them.
 */
namespace JaltaTra.Model.ResourcesManger
{
    public enum LanguageTypeEnum
    {
        zh_CN,
        en_Us,
        corean,
        traditional,
        vietnam
    }
}

/*
 * Converts ItemClassType to and from its string code. ToCode writes the enum's integer value as
 * text, so Materials gives "2". ToItemClassType returns Services only for exactly "1", and
 * Materials for anything else, null or empty included.
 */
namespace Nampula.DI.B1.Itens
{
    // classe de um item (OITM.ItemClass): "1" serviço, "2" material
    public enum ItemClassType
    {
        Services = 1,
        Materials = 2,
    }

    internal static class ItemClassTypeClass
    {
        internal static string ToCode(this ItemClassType pType)
        {
            return ((int)pType).ToString();
        }

        internal static ItemClassType ToItemClassType(this string pCode)
        {
            return pCode == "1" ? ItemClassType.Services : ItemClassType.Materials;
        }
    }
}

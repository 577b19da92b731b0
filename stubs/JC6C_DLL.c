/* Stand-in for the fryer controller's native menu library JC6C_DLL (not the maker's code): it holds
   the menu and groups blocks that the form edits in place, and tells which characters the
   controller can show. Only the three entries of src/Menus.cs are here. */
#include <stdint.h>

/* MENU_LANES_OFFSET + LANE_ITEMS_COUNT, and GROUP_NAMES_OFFSET + 10 * GROUP_NAMES_LANGUAGE_SIZE */
static uint8_t productsMenu[420834 + 192];
static uint8_t productGroups[39 + 10 * 224];

uint8_t *JC6Menus_getProductsMenu(void)
{
    return productsMenu;
}

uint8_t *JC6Menus_getProductGroups(void)
{
    return productGroups;
}

/* Printable ASCII and Latin-1 are mapped in every language. */
uint8_t JC6CharSet_isCharMapped(uint16_t chkChar, uint8_t langInd)
{
    (void)langInd;
    return (chkChar >= 0x20 && chkChar <= 0x7E) || (chkChar >= 0xA0 && chkChar <= 0xFF);
}

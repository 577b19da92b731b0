/*
 * Declares three cdecl entry points of the native library: two return pointers to the menu's
 * product groups and product memory, and one tests whether a character is mapped for a language
 * index.
 */
using System.Runtime.InteropServices;

namespace DorneVex
{
    public static class Menus
    {
        [DllImport("JC6C_DLL.dll", CallingConvention = CallingConvention.Cdecl)]
        public unsafe static extern ProductGroups_Tag* JC6Menus_getProductGroups();

        [DllImport("JC6C_DLL.dll", CallingConvention = CallingConvention.Cdecl)]
        public unsafe static extern ProductLibrary* JC6Menus_getProductsMenu();

        [DllImport("JC6C_DLL.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool JC6CharSet_isCharMapped(char ChkChar, byte LangInd);
    }
}

/*
 * Empty class whose constructor does nothing, with no fields or methods.
 */
namespace frsip_plugin_for_2016
{
    class FontMgr
    {
        public FontMgr()
        {

        }
    }
}

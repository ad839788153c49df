/*
 * Same pairing as ItemComboBoxInt, but the id is a string; both stay settable after construction.
 */
namespace ValriRex.Utilitarios.Backend.Modelos
{
    public class ItemComboBoxString
    {
        public ItemComboBoxString(string texto, string id)
        {
            TEXTO = texto;
            ID = id;
        }

        public string TEXTO { get; set; }
        public string ID { get; set; }
    }
}

/*
 * Pairs a display text with an integer id; both are set by the constructor and can be changed
 * afterwards.
 */
namespace ValriRex.Utilitarios.Backend.Modelos
{
    public class ItemComboBoxInt
    {
        public ItemComboBoxInt(string texto, int id)
        {
            TEXTO = texto;
            ID = id;
        }

        public string TEXTO { get; set; }
        public int ID { get; set; }
    }
}

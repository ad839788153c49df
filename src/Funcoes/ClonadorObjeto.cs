/*
 * Makes a shallow copy by creating a new TObjeto and copying each public property value across
 * through reflection, so reference-type properties are shared between the original and the copy.
 */
using System;
using System.Reflection;

namespace ValriRex.Utilitarios.Backend.Funcoes
{
    public class ClonadorObjeto
    {
        public TObjeto ClonarObjeto<TObjeto>(TObjeto entity)
        {
            try
            {
                // Properties come from the compile-time type TObjeto rather than the runtime type
                // of entity. A public parameterless constructor is required, and a property
                // without a setter makes SetValue throw.
                PropertyInfo[] properties = typeof(TObjeto).GetProperties();
                TObjeto objetoClonado = Activator.CreateInstance<TObjeto>();

                foreach (PropertyInfo property in properties)
                {
                    property.SetValue(objetoClonado, property.GetValue(entity));
                }
                return objetoClonado;
            }
            catch (Exception ex)
            {
                throw Excecao.LancarExcecao(ex);
            }
        }
    }
}

using System;
using System.Collections;
using System.Linq;
using System.Reflection;

namespace DichiarazioniOfflineWPF2017.Helpers
{
    /// <summary>
    /// Deep copies of model objects through their public read/write properties.
    /// </summary>
    public static class DataUtils
    {
        /// <summary>
        /// Copies into dst every public property of src that dst has with the same name and can
        /// write. Nested objects and collections are copied too, so dst shares no object with src.
        /// </summary>
        public static void CopyComplexObject<TSrc, TDst>(TSrc src, TDst dst)
        {
            if (src == null || dst == null)
                return;

            CopiaProprieta(src, dst);
        }

        private static void CopiaProprieta(object src, object dst)
        {
            PropertyInfo[] proprietaDst = dst.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);

            foreach (PropertyInfo pSrc in src.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!pSrc.CanRead || pSrc.GetIndexParameters().Length > 0)
                    continue;

                PropertyInfo pDst = proprietaDst.FirstOrDefault(p => p.Name == pSrc.Name && p.CanWrite && p.GetIndexParameters().Length == 0);
                if (pDst == null)
                    continue;

                object valore = pSrc.GetValue(src, null);
                if (valore == null || pDst.PropertyType.IsInstanceOfType(valore))
                    pDst.SetValue(dst, CopiaValore(valore), null);
            }
        }

        private static object CopiaValore(object valore)
        {
            if (valore == null)
                return null;

            Type tipo = valore.GetType();
            if (tipo.IsValueType || tipo == typeof(string))
                return valore;

            object copia = Activator.CreateInstance(tipo);

            IList lista = valore as IList;
            if (lista != null)
            {
                IList listaCopia = (IList)copia;
                foreach (object elemento in lista)
                    listaCopia.Add(CopiaValore(elemento));
                return listaCopia;
            }

            CopiaProprieta(valore, copia);
            return copia;
        }

        public static class CompareUtils
        {
            /// <summary>
            /// A new TDst with the properties of src copied as in CopyComplexObject; the default of
            /// TDst when src is null.
            /// </summary>
            public static TDst CloneObject<TSrc, TDst>(TSrc src) where TDst : new()
            {
                if (src == null)
                    return default(TDst);

                TDst copia = new TDst();
                CopyComplexObject(src, copia);
                return copia;
            }
        }
    }
}

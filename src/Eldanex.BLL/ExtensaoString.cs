using System;

namespace Eldanex.BLL
{
    public static class ExtensaoString
    {
        /// <summary>
        /// Converte "DD/MM/YYYY" em data, na cultura corrente
        /// </summary>
        public static DateTime ToDateTime(this string valor)
        {
            return Convert.ToDateTime(valor);
        }
    }
}

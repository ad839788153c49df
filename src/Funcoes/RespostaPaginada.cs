/*
 * Holds one page of results plus the counts a client needs to page through them; the constructor
 * sets every value.
 */
using System;
using System.Collections.Generic;

namespace ValriRex.Utilitarios.Backend.Funcoes
{
    public class RespostaPaginada<TOutputDto> where TOutputDto : class
	{
		public RespostaPaginada(int totalLinhas, int pagina, int tamanhoPagina, IEnumerable<TOutputDto> listaOutputDto)
		{
			TotalLinhas = totalLinhas;
			Pagina = pagina;
            TamanhoPagina = tamanhoPagina;
			ListaOutputDto = listaOutputDto;
		}

        public int TotalLinhas
		{
			get;
			private set;
		}

        public int TotalPaginas
		{
			get {
                // Rounds up, so 45 rows at 10 per page gives 5 pages. A page size of 0 gives 0
                // instead of dividing by zero.
                return (TamanhoPagina != 0) ? (int)Math.Ceiling(TotalLinhas / (TamanhoPagina * 1d)) : 0;
            }
        }

        public int Pagina
		{
			get;
			private set;
		}

		public int TamanhoPagina
		{
			get;
			private set;
		}

		public IEnumerable<TOutputDto> ListaOutputDto
		{
			get;
			private set;
		}

	}
}

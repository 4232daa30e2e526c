/*
 * Collects XML schema validation errors. ValidationEventHandler matches the System.Xml.Schema
 * delegate signature and records the line, column and message of each event. ExcecaoValidaoSchema
 * carries such a list as an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Schema;

namespace MDFeLib.Util
{
    internal class ErroValidacaoSchema
    {
        public int Linha { get; set; }
        public int Coluna { get; set; }
        public string Mensagem { get; set; }

    }

    internal class ExcecaoValidaoSchema : Exception
    {
        List<ErroValidacaoSchema> _erros;
        public ExcecaoValidaoSchema(List<ErroValidacaoSchema> erros)
            : base()
        {
            this._erros = erros;
        }

        public override string ToString()
        {
            // Reports only the count, so three errors give "Foram encontrados 3 erro(s) ao validar
            // o Schema."
            return String.Format("Foram encontrados {0} erro(s) ao validar o Schema.", _erros.Count);
        }

        public List<ErroValidacaoSchema> Lista_Erros()
        {
            return this._erros;
        }
    }

    internal class ValidacaoSchema 
    {
        private List<ErroValidacaoSchema> _Erros = new List<ErroValidacaoSchema>();

        public void ValidationEventHandler(object sender, ValidationEventArgs e)
        {
            // Every event is recorded without checking e.Severity, so warnings count as errors
            // too.
            _Erros.Add(
                new ErroValidacaoSchema {   Linha = e.Exception.LineNumber,
                                            Coluna = e.Exception.LinePosition,
                                            Mensagem = e.Exception.Message }
                );
        }

        public int QuantidadeErros()
        {
            return this._Erros.Count;
        }

        public List<ErroValidacaoSchema> Lista_Erros()
        {
            // Returns the same list instance, so events recorded later also appear in it.
            return this._Erros;
        }
    }
}

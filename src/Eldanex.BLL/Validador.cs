/*
 * Validates a pipe-delimited text file whose lines begin with four-character record codes.
 * ValidarHierarquia builds a record tree from EstruturaHierarquia.xml and walks the file with a
 * RecordNavigator, dropping lines that are out of place or repeated. ValidarObrigatoriedade uses
 * regex searches over the whole text to check required and conditionally required codes.
 * CriarInstanciaValidacao must be called once per line, in file order: it picks a validator for
 * that record, bumps per-code counters and hands the validator earlier lines or block totals by
 * reflection. ValidacaoCampos cross-checks the lines held in Arquivo, and AddErroArquivo appends
 * errors to a log in the temp folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Text.RegularExpressions;
using System.IO;
using Eldanex.Entity;
using System.Reflection;


namespace Eldanex.BLL
{
    /// <summary>
    /// Every problem found goes through the inherited addErro, which receives a line number (0 when
    /// the check covers the whole file), a message built from an inherited format constant, the
    /// record code and the field name.
    /// </summary>
    public class Validador : Base
    {
        /// <summary>
        /// Roots of the record tree that MontaXML builds. bof comes from the first registro under
        /// hierarquia and receives all the nested children. eof comes from the second and is given
        /// no children.
        /// </summary>
        private RecordInfo bof;
        private RecordInfo eof;
        /// <summary>
        /// Maps each four-character code to a RecordInfo whose Link points at that code's node in
        /// the built tree. MontaTXT resolves every line through Link, so a line whose code isn't a
        /// key throws KeyNotFoundException.
        /// </summary>
        private SortedList<string,RecordInfo> recordInfoHierarquia;
        /// <summary>
        /// Rebuilt by each ValidarObrigatoriedade call, with one entry per code carrying its
        /// obrigatorio flag; it is iterated in key order.
        /// </summary>
        private SortedList<string, RecordInfo> recordInfoObrigatoriedade;
        /// <summary>
        /// Holds only top-level records: the first line of the file and each accepted 9999 line.
        /// Every other accepted line hangs under some parent's Filhos. ValidaEstruturaHierarquica
        /// reads its Count to spot a repeated 9999.
        /// </summary>
        private List<RecordData> records;
        /// <summary>
        /// Cursor over the record tree during MontaTXT. Both MontaTXT and
        /// ValidaEstruturaHierarquica move it, and the record it ends on becomes the parent of the
        /// line being attached.
        /// </summary>
        private RecordNavigator navigator;
        /// <summary>
        /// Per-code line counters. Only CriarInstanciaValidacao increments them and nothing in this
        /// class resets them, so the block totals below reflect every line passed in so far through
        /// this instance.
        /// </summary>
        private int contador0000 = 0;
        private int contador0001 = 0;
        private int contador0150 = 0;
        private int contador0300 = 0;
        private int contador0990 = 0;
        private int contador5001 = 0;
        private int contador5200 = 0;
        private int contador5220 = 0;
        private int contador5240 = 0;
        private int contador5260 = 0;
        private int contador5400 = 0;
        private int contador5440 = 0;
        private int contador5460 = 0;
        private int contador5600 = 0;
        private int contador5640 = 0;
        private int contador5480 = 0;
        private int contador5800 = 0;
        private int contador5990 = 0;
        private int contador9001 = 0;
        private int contador9900 = 0;
        private int contador9990 = 0;
        private int contador9999 = 0;
        /// <summary>
        /// Latest line seen for each of these codes. Validators for 0150, 5200, 5400 and 5600
        /// receive Registro0000, each 5220 receives the nearest preceding 5200 and each 5460 the
        /// nearest preceding 5400.
        /// </summary>
        private string registro0000;
        private string registro0001;
        private string registro5200;
        private string registro5400;
        /// <summary>
        /// Error log in the user's temp folder. AddErroArquivo opens it in append mode, so entries
        /// from earlier calls stay in the file.
        /// </summary>
        private readonly string pathArquivoErro = Path.GetTempPath() + "\\LogErros.txt";
        /// <summary>
        /// Number of log lines AddErroArquivo has written; its 1000 cap is tested against this
        /// value.
        /// </summary>
        private int contadorErro = 0;

        /// <summary>
        /// Lines of each code collected in file order and handed, as list objects, to the
        /// validators of later records. CriarInstanciaValidacao appends the current line only after
        /// building that line's validator.
        /// </summary>
        private List<String> listaRegistro150 = new List<string>();
        private List<String> listaRegistro0300 = new List<string>();
        private List<String> listaRegistroCincoMilDuzentos = new List<string>();
        private List<String> listaRegistroCincoMilQuatrocentos = new List<string>();
        private List<String> listaRegistroCincoMilSeiscentos = new List<string>();
        /// <summary>
        /// Lines the field checks scan. Each check numbers lines by their 1-based position in this
        /// list, so reported line numbers match the file only when the list holds every line in
        /// order.
        /// </summary>
        private List<String> arquivo = new List<string>();
        /// <summary>
        /// Validator for the line most recently given to CriarInstanciaValidacao; it is null after
        /// an unknown record code.
        /// </summary>
        private IValidaRegistro validadorRegistro = null;

        #region .getter-setters.
        public RecordInfo Bof
        {
            get { return bof; }
            set { bof = value; }
        }

        public RecordInfo Eof
        {
            get { return eof; }
            set { eof = value; }
        }

        public SortedList<string, RecordInfo> RecordInfoHierarquia
        {
            get { return recordInfoHierarquia; }
            set { recordInfoHierarquia = value; }
        }

        public SortedList<string, RecordInfo> RecordInfoObrigatoriedade
        {
            get { return recordInfoObrigatoriedade; }
            set { recordInfoObrigatoriedade = value; }
        }

        public List<RecordData> Records
        {
            get { return records; }
            set { records = value; }
        }

        public RecordNavigator Navigator
        {
            get { return navigator; }
            set { navigator = value; }
        }

        public int Contador0000
        {
            get
            {
                return contador0000;
            }
            set
            {
                contador0000 = value;
            }
        }

        public int Contador0001
        {
            get
            {
                return contador0001;
            }
            set
            {
                contador0001 = value;
            }
        }

        public int Contador0150
        {
            get
            {
                return contador0150;
            }
            set
            {
                contador0150 = value;
            }
        }

        public int Contador0300
        {
            get
            {
                return contador0300;
            }
            set
            {
                contador0300 = value;
            }
        }

        public int Contador0990
        {
            get
            {
                return contador0990;
            }
            set
            {
                contador0990 = value;
            }
        }

        public int Contador5001
        {
            get
            {
                return contador5001;
            }
            set
            {
                contador5001 = value;
            }
        }

        public int Contador5200
        {
            get
            {
                return contador5200;
            }
            set
            {
                contador5200 = value;
            }
        }

        public int Contador5220
        {
            get
            {
                return contador5220;
            }
            set
            {
                contador5220 = value;
            }
        }

        public int Contador5240
        {
            get
            {
                return contador5240;
            }
            set
            {
                contador5240 = value;
            }
        }

        public int Contador5260
        {
            get
            {
                return contador5260;
            }
            set
            {
                contador5260 = value;
            }
        }

        public int Contador5400
        {
            get
            {
                return contador5400;
            }
            set
            {
                contador5400 = value;
            }
        }

        public int Contador5440
        {
            get
            {
                return contador5440;
            }
            set
            {
                contador5440 = value;
            }
        }

        public int Contador5460
        {
            get
            {
                return contador5460;
            }
            set
            {
                contador5460 = value;
            }
        }

        public int Contador5600
        {
            get
            {
                return contador5600;
            }
            set
            {
                contador5600 = value;
            }
        }

        public int Contador5640
        {
            get
            {
                return contador5640;
            }
            set
            {
                contador5640 = value;
            }
        }

        public int Contador5480
        {
            get
            {
                return contador5480;
            }
            set
            {
                contador5480 = value;
            }
        }

        public int Contador5800
        {
            get
            {
                return contador5800;
            }
            set
            {
                contador5800 = value;
            }
        }

        public int Contador5990
        {
            get
            {
                return contador5990;
            }
            set
            {
                contador5990 = value;
            }
        }
        public int Contador9001
        {
            get
            {
                return contador9001;
            }
            set
            {
                contador9001 = value;
            }
        }

        public int Contador9900
        {
            get
            {
                return contador9900;
            }
            set
            {
                contador9900 = value;
            }
        }

        public int Contador9990
        {
            get
            {
                return contador9990;
            }
            set
            {
                contador9990 = value;
            }
        }

        public int Contador9999
        {
            get
            {
                return contador9999;
            }
            set
            {
                contador9999 = value;
            }
        }

        /// <summary>
        /// Set only when a 0000 line is processed. Until then, the reflection calls in
        /// CriarInstanciaValidacao pass null to validators that ask for it.
        /// </summary>
        public string Registro0000
        {
            get
            {
                return registro0000;
            }
            set
            {
                registro0000 = value;
            }
        }

        public string Registro0001
        {
            get
            {
                return registro0001;
            }
            set
            {
                registro0001 = value;
            }
        }

        /// <summary>
        /// Overwritten by each 5200 line, so it always holds the most recent one when a 5220
        /// validator is given it.
        /// </summary>
        public string Registro5200
        {
            get
            {
                return registro5200;
            }
            set
            {
                registro5200 = value;
            }
        }

        /// <summary>
        /// Overwritten by each 5400 line; a 5460 validator receives the most recent one.
        /// </summary>
        public string Registro5400
        {
            get
            {
                return registro5400;
            }
            set
            {
                registro5400 = value;
            }
        }

        /// <summary>
        /// Grows by one entry per 0150 line. Later 5200, 5400 and 5600 validators are given this
        /// same list object.
        /// </summary>
        public List<String> ListaRegistro150
        {
            get
            {
                return listaRegistro150;
            }

            set
            {
                listaRegistro150 = value;
            }
        }

        public List<String> ListaRegistro0300
        {
            get
            {
                return listaRegistro0300;
            }

            set
            {
                listaRegistro0300 = value;
            }
        }

        public List<String> ListaRegistroCincoMilDuzentos
        {
            get
            {
                return listaRegistroCincoMilDuzentos;
            }

            set
            {
                listaRegistroCincoMilDuzentos = value;
            }
        }

        public List<String> ListaRegistroCincoMilQuatrocentos
        {
            get
            {
                return listaRegistroCincoMilQuatrocentos;
            }

            set
            {
                listaRegistroCincoMilQuatrocentos = value;
            }
        }

        public List<String> ListaRegistroCincoMilSeiscentos
        {
            get
            {
                return listaRegistroCincoMilSeiscentos;
            }

            set
            {
                listaRegistroCincoMilSeiscentos = value;
            }
        }

        /// <summary>
        /// Read-only: the log location is fixed when the instance is created.
        /// </summary>
        public string PathArquivoErro
        {
            get
            {
                return pathArquivoErro;
            }
        }

        /// <summary>
        /// Lines of block 0 counted so far, excluding 0000. For example, one 0001, two 0150, one
        /// 0300 and one 0990 give 5. It is read for the 0990 line right after that line's counter
        /// is bumped, so the 0990 line counts itself.
        /// </summary>
        public int TotalBloco0
        {
            get
            {
                return Contador0001 + Contador0150 + Contador0300 + Contador0990;
            }
        }

        /// <summary>
        /// Sum of the thirteen block 5 counters, 5001 through 5990 including 5480. Like
        /// TotalBloco0, it is read for a 5990 line after that line has been counted.
        /// </summary>
        public int TotalBloco5
        {
            get
            {
                return Contador5001 + Contador5200 + Contador5220 + Contador5240 + Contador5260
                    + Contador5400 + Contador5440 + Contador5460 + Contador5480 + Contador5600
                    + Contador5640 + Contador5800 + Contador5990;
            }
        }

        /// <summary>
        /// Block 9 lines excluding 9999. For example, one 9001, four 9900 and one 9990 give 6.
        /// </summary>
        public int TotalBloco9
        {
            get
            {
                return Contador9001 + Contador9900 + Contador9990;
            }
        }

        /// <summary>
        /// Sum of all 22 counters, header and trailer included. It is read for the 9999 line after
        /// Contador9999 is bumped, so a file with 10 body lines plus one 0000 and one 9999 reports
        /// 12.
        /// </summary>
        public int TotalRegistros
        {
            get
            {
                return Contador0000 + Contador0001 + Contador0150 + Contador0300 + Contador0990 
                    + Contador5001 + Contador5200 + Contador5220 + Contador5240 + Contador5260
                    + Contador5400 + Contador5440 + Contador5460 + Contador5480 + Contador5600
                    + Contador5640 + Contador5800 + Contador5990 + Contador9001 + Contador9900
                    + Contador9990 + Contador9999;
            }

        }

        /// <summary>
        /// Must be filled with the file's lines before ValidacaoCampos or any of the private field
        /// checks run.
        /// </summary>
        public List<String> Arquivo
        {
            get
            {
                return arquivo;
            }

            set
            {
                arquivo = value;
            }
        }

        /// <summary>
        /// The caller reads this after each CriarInstanciaValidacao call to get the validator for
        /// that line.
        /// </summary>
        public IValidaRegistro ValidadorRegistro
        {
            get
            {
                return validadorRegistro;
            }

            set
            {
                validadorRegistro = value;
            }
        }

        /// <summary>
        /// Setting it back below 1001 lets AddErroArquivo write again after the cap was passed.
        /// </summary>
        public int ContadorErro
        {
            get
            {
                return contadorErro;
            }

            set
            {
                contadorErro = value;
            }
        }

        #endregion

        #region CarregarXML

        /// <summary>
        /// Método responsável pela carga do arquivo de hierarquia em XML
        /// </summary>
        public void ValidarHierarquia(string pathArquivo)
        {
            #region Montar namespace RecordInfo de Hierarquia
            // Recreated on every call so that codes from an earlier load don't linger. It must
            // exist before MontaXML adds to it and before MontaTXT resolves lines through it.
            recordInfoHierarquia = new SortedList<string, RecordInfo>();
            MontaXML();
            #endregion
            #region Montar namespace RecordData
            // Runs after the tree is complete, because every line's RecordInfo comes from the Link
            // that MontaXML set. Records and Navigator are replaced inside, so each call validates
            // the given file from scratch.
            MontaTXT(pathArquivo);
            #endregion
        }

        /// <summary>
        /// Método responsável pela leitura do arquivo XML
        /// </summary>
        private void MontaXML()
        {
            // The structure file is read from the folder of the running assembly, not the working
            // directory. If it is absent there, Load throws.
            string estrutura = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "EstruturaHierarquia.xml");

            XmlDocument doc = new XmlDocument();
            // With no resolver, external DTDs and entities are not fetched while the document
            // loads.
            doc.XmlResolver = null;
            doc.Load(estrutura);
            XmlElement root = doc.DocumentElement;
            // Takes the first registros element. If the document has none, the indexer returns
            // null and the chained SelectNodes throws NullReferenceException.
            XmlNodeList registros = root.SelectNodes("registros")[0].SelectNodes("registro");
            RecordInfo r;
            foreach (XmlNode registro in registros)
            {
                // Every registro needs an id attribute. A missing one makes Value throw, and a
                // duplicate id makes SortedList.Add throw ArgumentException.
                r = new RecordInfo(registro.Attributes["id"].Value);
                RecordInfoHierarquia.Add(r.Id, r);
            }
            // The first two registro children of hierarquia are the two roots; their nested
            // registro elements define the parent/child links.
            XmlNodeList hierarquia = root.SelectNodes("hierarquia")[0].SelectNodes("registro");

            // The roots are built with no parent. Their ids must already be listed under
            // registros, or the indexer throws KeyNotFoundException.
            Bof = new RecordInfo(hierarquia[0], null);
            RecordInfoHierarquia[Bof.Id].Link = Bof;
            Eof = new RecordInfo(hierarquia[1], null);
            RecordInfoHierarquia[Eof.Id].Link = Eof;

            // Only the first root's nested elements are walked, so every other code must sit
            // somewhere below it for MontaTXT to accept it as a child.
            MontaRecordInfo(hierarquia[0].SelectNodes("registro"), ref bof);
        }

        /// <summary>
        /// Método responsável pela montagem da estrutura hierárquica dos registros com seus respectivos pais/filhos
        /// </summary>
        /// <param name="_nodes">XMLNode</param>
        /// <param name="_pai">RecordInfo</param>
        private void MontaRecordInfo(XmlNodeList _nodes, ref RecordInfo _pai)
        {
            // Builds the tree depth-first. Each child is created with its parent, linked from the
            // code map, given its own children by the recursive call, and only then added to the
            // parent's Filhos under its code. A code repeated under one parent therefore throws on
            // Add. A code placed at two points in the tree is left linked to the node built last.
            RecordInfo ri;
            foreach (XmlNode node in _nodes)
            {
                ri = new RecordInfo(node, _pai);
                RecordInfoHierarquia[ri.Id].Link = ri;
                MontaRecordInfo(node.SelectNodes("registro"), ref ri);
                _pai.Filhos.Add(ri.Id, ri);
            }
        }

        /// <summary>
        /// Método responsável pela leitura do arquivo TXT e loadData() para validação hierárquica 
        /// </summary>
        /// <param name="pathArquivo">String</param>
        private void MontaTXT(string pathArquivo)
        {
            using StreamReader file = new StreamReader(pathArquivo);
            // The first line becomes the root record without any checks. An empty file yields null
            // and Substring throws, and the line's first four characters must be a known code.
            string line = file.ReadLine();
            Records = new List<RecordData>();
            // Physical line number. It counts blank lines too, so errors point at the real line in
            // the file.
            int linhaAtual = 1;
            Records.Add(new RecordData(line, RecordInfoHierarquia[line.Substring(0, 4)].Link, null, linhaAtual));
            // The cursor starts on the root record, which is the candidate parent for the second
            // line.
            Navigator = new RecordNavigator(Records[0]);

            //Validar se o registro é vazio
            while (file.Peek() >= 0)
            {
                string newLine = file.ReadLine();
                linhaAtual++;
                
                // Only a line that is exactly empty counts as blank. A line of spaces goes on to
                // Substring and the code lookup.
                if (newLine != "")
                {
                    // A line shorter than four characters makes Substring throw
                    // ArgumentOutOfRangeException, and an unknown code throws
                    // KeyNotFoundException.
                    string newId = newLine.Substring(0, 4);

                    // This instance only feeds the checks, and its parent is provisionally the
                    // cursor's record. An accepted line is attached as a fresh RecordData, built
                    // after the cursor has settled.
                    RecordData record = new RecordData(newLine, RecordInfoHierarquia[newId].Link, Navigator.Record, linhaAtual);

                    // Realigns the cursor before validation. A line at the same level steps back
                    // once. A shallower line steps back while the cursor is deeper than it, then
                    // once more. A deeper line leaves the cursor on the previous record as its
                    // candidate parent. Example: with the cursor at Nivel 3 and the new line at
                    // Nivel 1, the cursor steps back until it reaches Nivel 1, then takes one more
                    // step.
                    if (Navigator.Record.RecInfo.Nivel == record.RecInfo.Nivel)
                    {
                        // Proximo registro é irmão do anterior
                        Navigator.MovePrevious();
                    }
                    else if (Navigator.Record.RecInfo.Nivel > record.RecInfo.Nivel)
                    {
                        while (Navigator.Record.RecInfo.Nivel > record.RecInfo.Nivel)
                        {
                            Navigator.MovePrevious();
                        }
                        Navigator.MovePrevious();
                    }
                    // Ultimo Registro
                    if (newId != "9999")
                    {
                        // The check may move the cursor further. The line is attached under
                        // wherever the cursor ends, and only when the check accepts it, so a
                        // rejected line leaves no node in the tree.
                        if (ValidaEstruturaHierarquica(ref record, navigator, linhaAtual))
                        {
                            Navigator.Record.Filhos.Add(new RecordData(newLine, RecordInfoHierarquia[newId].Link, Navigator.Record, linhaAtual));
                        }
                    }
                    else
                    {
                        if (ValidaEstruturaHierarquica(ref record, navigator, linhaAtual))
                        {
                            // An accepted 9999 line is kept at top level next to the root rather
                            // than under the cursor's record.
                            Records.Add(new RecordData(newLine, RecordInfoHierarquia[newId].Link, Navigator.Record, linhaAtual));
                        }
                    }
                    // Descends to the current record's last child. When the line was accepted,
                    // that child is the line just attached, so the next line is measured against
                    // it.
                    Navigator.MoveToLastChild();
                }
                else
                {
                    // Blank lines are reported and skipped without moving the cursor.
                    addErro(linhaAtual, VALIDACAOLINHABRANCO, null, null);    
                }
            }
            file.Close();
        }

        /// <summary>
        /// Método que verifica se o filho tem um pai
        /// </summary>
        private bool ValidaEstruturaHierarquica(ref RecordData _r, RecordNavigator _Navigator, int _linha)
        {
            // Returns false when the line breaks the tree, and MontaTXT then drops it. The checks
            // depend on where the cursor sits: away from the line's defined parent, on that
            // parent, or the line's record has no parent in the tree.
            bool isvalid = true;
            // This branch handles records that have a parent in the tree. The else further down
            // covers records built with no parent, such as the roots and 9999.
            if (_r.RecInfo.RecordPai != null)
            {
                // The cursor is not on the defined parent. When the cursor's record and the line
                // are at the same level, nothing is reported at this point.
                if (_r.RecInfo.RecordPai.Id != _Navigator.Record.RecInfo.Id)
                {
                    if (_r.RecInfo.Nivel != _Navigator.Record.RecInfo.Nivel)
                    {
                        // Here the cursor's record is deeper than the line, so the loop condition
                        // is false from the start. The cursor steps back one record and the line
                        // is reported as misplaced.
                        if (_r.RecInfo.Nivel < _Navigator.Record.RecInfo.Nivel)
                        {

                            while (_Navigator.Record.RecInfo.Nivel < _r.RecInfo.Nivel)
                            {
                                _Navigator.MovePrevious();
                            }
                            _Navigator.MovePrevious();
                            addErro(_linha, String.Format(VALIDACAOESTRUTURAHIERARQUICA, _linha.ToString(), _r.ID), _r.ID, null);
                            isvalid = false;
                        }
                        else
                        {
                            // Here the line is deeper than the cursor's record, so the loop is
                            // skipped. After one step back, the cursor's record must be the
                            // defined parent, or the line is reported.
                            while (_Navigator.Record.RecInfo.Nivel > _r.RecInfo.Nivel)
                            {
                                _Navigator.MovePrevious();
                            }
                            _Navigator.MovePrevious();
                            if (_Navigator.Record.RecInfo.Id != _r.RecInfo.RecordPai.Id)
                            {
                                addErro(_linha, String.Format(VALIDACAOESTRUTURAHIERARQUICA, _linha.ToString(), _r.ID), _r.ID, null);
                                isvalid = false;
                            }
                        }
                    }
                }
                else
                {
                    // The cursor is on the defined parent, so order and repetition are judged
                    // against the parent's last attached child.
                    RecordData ultimoFilho = Navigator.GetLastChild(_Navigator.Record);

                    if (_Navigator.Record.Filhos.Count > 0)
                    {
                        if (_r.RecInfo.Nivel == ultimoFilho.RecInfo.Nivel)
                        {
                            if (Convert.ToInt32(_r.RecInfo.Id) < Convert.ToInt32(ultimoFilho.RecInfo.Id))
                            {
                                addErro(_linha, String.Format(VALIDACAOESTRUTURAHIERARQUICA, _linha.ToString(), _r.ID), _r.ID, null);
                                isvalid = false;
                            }
                            else if (Convert.ToInt32(_r.RecInfo.Id) == Convert.ToInt32(ultimoFilho.RecInfo.Id))
                            {
                                if (_r.RecInfo.Ocorrencia == TipoDeOcorrencia.EXATAMENTEUM)
                                {
                                    addErro(_linha, String.Format(VALIDACAOOCORRENCIAUMPRAUM, _linha.ToString(), _r.ID), _r.ID, null);
                                    isvalid = false;
                                }
                                else if (_r.RecInfo.Ocorrencia == TipoDeOcorrencia.MAISDEUM)
                                {
                                    // A repeatable record type that defines children is reported
                                    // when its previous occurrence received no children. So each
                                    // occurrence must be followed by at least one child line
                                    // before the next occurrence starts.
                                    if (_r.RecInfo.Filhos.Count > 0)
                                    {
                                        if (ultimoFilho.Filhos.Count == 0)
                                        {
                                            addErro(_linha, String.Format(VALIDACAOESTRUTURAHIERARQUICA, _linha.ToString(), _r.ID), _r.ID, null);
                                            isvalid = false;
                                        }
                                    }
                                }
                                else if (_r.RecInfo.Ocorrencia == TipoDeOcorrencia.NAOEXISTENAOUMARELACAOUMPRAUM)
                                {
                                    addErro(_linha, String.Format(VALIDACAOOCORRENCIAUMREGISTRO, _linha.ToString(), _r.ID), _r.ID, null);
                                    isvalid = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        // This is the parent's first attached child. A code equal to the one
                        // GetLastChild returned is reported only for the
                        // EXATAMENTEUMAENTITYRELATION type.
                        if (Convert.ToInt32(_r.RecInfo.Id) == Convert.ToInt32(ultimoFilho.RecInfo.Id))
                        {
                            if (_r.RecInfo.Ocorrencia == TipoDeOcorrencia.EXATAMENTEUMAENTITYRELATION)
                            {
                                addErro(_linha, String.Format(VALIDACAOOCORRENCIAUMREGISTRO, _linha.ToString(), _r.ID), _r.ID, null);
                                isvalid = false;
                            }
                        }
                        else
                        {
                            // Otherwise, unless the parent's occurrence type is
                            // NAOEXISTENAOUMARELACAOUMPRAUM, the first child must be the first key
                            // among the parent's defined Filhos. With defined children 5220 and
                            // 5240, a first child 5240 gives IndexOfKey 1 and is reported.
                            if (_r.RecInfo.RecordPai.Ocorrencia != TipoDeOcorrencia.NAOEXISTENAOUMARELACAOUMPRAUM)
                            {
                                if (_r.RecInfo.RecordPai.Filhos.IndexOfKey(_r.RecInfo.Id) != 0)
                                {
                                    addErro(_linha, String.Format(VALIDACAOESTRUTURAHIERARQUICA, _linha.ToString(), _r.ID), _r.ID, null);
                                    isvalid = true;
                                }
                            }
                        }
                    }
                }

            }
            // Validação de ocorrencia 
            else
            {
                // A record without a parent that has the same code as the cursor's record is a
                // repeat and is reported.
                if (_r.ID != "9999")
                {
                    if (_r.ID == _Navigator.Record.ID)
                    {
                        addErro(_linha, String.Format(VALIDACAOOCORRENCIAUMREGISTRO, _linha.ToString(), _r.ID), _r.ID, null);
                        isvalid = false;
                    }
                }
                else
                {
                    // Records holds the root plus each accepted 9999. A count of 2 means a 9999
                    // was already accepted, so this one repeats it.
                    if (Records.Count == 2)
                    {
                        addErro(_linha, String.Format(VALIDACAOOCORRENCIAUMREGISTRO, _linha.ToString(), _r.ID), _r.ID, null);
                        isvalid = false;
                    }
                }
            }
            return isvalid;
        }

        #endregion

        /// <summary>
        /// Método para validar a existencia de registros obrigatorios no arquivo 
        /// </summary>
        public void ValidarObrigatoriedade(string pathArquivo)
        {
            #region Montar namespace RecordInfo de Hierarquia
            // Loads the structure file again, separately from MontaXML, so this check does not
            // depend on ValidarHierarquia having run.
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "EstruturaHierarquia.xml"));
            XmlElement root = doc.DocumentElement;
            XmlNodeList registros = root.SelectNodes("registros")[0].SelectNodes("registro");
            RecordInfoObrigatoriedade = new SortedList<string, RecordInfo>();
            RecordInfo r;
            foreach (XmlNode registro in registros)
            {
                // Every registro needs an obrigatorio attribute. Only the exact value S marks a
                // code as required; any other value leaves it to the conditional rules below.
                r = new RecordInfo(registro.Attributes["id"].Value, registro.Attributes["obrigatorio"].Value == "S");
                RecordInfoObrigatoriedade.Add(r.Id, r);
            }
            #endregion

            MatchCollection matches = null, matches0001 = null;
            string expRegular;

            if (RecordInfoObrigatoriedade.Count > 0)
            {
                
                foreach (KeyValuePair<string, RecordInfo> item in RecordInfoObrigatoriedade)
                {
                    // With Multiline in EfetuarBusca, ^ anchors at the start of every line, so
                    // (^0150) counts lines whose first characters are 0150. Nothing checks that a
                    // '|' follows.
                    expRegular = "(^" + item.Key + ")";
                    matches = EfetuarBusca(expRegular, item.Key, pathArquivo);

                    if (item.Value.Obrigatorio)
                    {
                        if (matches != null)
                        {
                            if (matches.Count == 0)
                            {
                                addErro(0, String.Format(VALIDACAOREGISTROSOBRIGATORIOS, item.Key), item.Key, null);
                            }
                        }
                        matches = null;
                    }
                    else
                    {
                        // A code not marked required is checked only if it matches one of the
                        // conditions below. Any other such code passes with no check.
                        expRegular = "";

                        if (item.Key == "0150")
                        {
                            // Matches a 0001 line whose second field begins with 0, such as
                            // 0001|0|. When such a line exists, 0150 must appear; when it doesn't,
                            // any 0150 line is reported as an incorrect occurrence.
                            expRegular = "^(0001)\\|0";
                            matches0001 = EfetuarBusca(expRegular, item.Key, pathArquivo);
                            if (matches0001 != null)
                            {
                                if (matches0001.Count > 0)
                                {
                                    expRegular = "(^" + item.Key + ")";
                                    matches = null;
                                    matches = EfetuarBusca(expRegular, item.Key, pathArquivo);
                                    if (matches != null)
                                    {
                                        if (matches.Count == 0)
                                        {
                                            addErro(0, String.Format(VALIDACAOREGISTROSOBRIGATORIOS, item.Key), item.Key, null);
                                        }
                                    }
                                }
                                else
                                {
                                    expRegular = "(^" + item.Key + ")";
                                    matches = null;
                                    matches = EfetuarBusca(expRegular, item.Key, pathArquivo);
                                    if (matches != null)
                                    {
                                        if (matches.Count > 0)
                                        {
                                            addErro(0, String.Format(VALIDACAOREGISTROOCORRENCIAINCORRETA, item.Key), item.Key, null);
                                        }
                                    }
                                }
                            }
                            matches = null;
                        }

                        if (item.Key == "0300")
                        {
                            // Same rule for 0300, except that a missing 0300 is reported only when
                            // exactly one line starts with 1604. With zero or two such lines, the
                            // absence passes.
                            expRegular = "^(0001)\\|0";
                            matches0001 = EfetuarBusca(expRegular, item.Key, pathArquivo);
                            if (matches0001 != null)
                            {
                                if (matches0001.Count > 0)
                                {
                                    expRegular = "(^" + item.Key + ")";
                                    matches = null;    
                                    MatchCollection matches1604 = null;
                                    matches = EfetuarBusca(expRegular, item.Key, pathArquivo);
                                    matches1604 = EfetuarBusca("(^1604)", item.Key, pathArquivo);
                                    if (matches != null)
                                    {
                                        if (matches.Count == 0 && matches1604.Count == 1)
                                        {
                                            addErro(0, String.Format(VALIDACAOREGISTROSOBRIGATORIOS, item.Key), item.Key, null);
                                        }
                                    }
                                }
                                else
                                {
                                    expRegular = "(^" + item.Key + ")";
                                    matches = null;
                                    matches = EfetuarBusca(expRegular, item.Key, pathArquivo);
                                    if (matches != null)
                                    {
                                        if (matches.Count > 0)
                                        {
                                            addErro(0, String.Format(VALIDACAOREGISTROOCORRENCIAINCORRETA, item.Key), item.Key, null);
                                        }
                                    }
                                }
                            }
                            matches = null;
                        }

                        if (item.Key == "5200" || item.Key == "5400" || item.Key == "5600" || item.Key == "5800")
                        {
                            // For the block 5 detail codes: when a 5001 line has a second field
                            // starting with 0, at least one of 5200, 5400, 5600 or 5800 must
                            // appear. When there is no such line, each of these codes that is
                            // present is reported.
                            expRegular = "^(5001)\\|0";
                            matches = EfetuarBusca(expRegular, item.Key, pathArquivo);
                            if (matches != null)
                            {
                                if (matches.Count > 0)
                                {
                                    // achou counts how many of the four codes occur at all. The
                                    // same four searches run for each of the four keys, so a block
                                    // with none of them yields four errors, one per key.
                                    int achou = 0;
                                    List<string> matches5200Or5400Or5600Or5800 = new List<string>();
                                    matches5200Or5400Or5600Or5800.Add("5200");
                                    matches5200Or5400Or5600Or5800.Add("5400");
                                    matches5200Or5400Or5600Or5800.Add("5600");
                                    matches5200Or5400Or5600Or5800.Add("5800");

                                    foreach (string registro in matches5200Or5400Or5600Or5800)
                                    {
                                        expRegular = "(^" + registro + ")";
                                        matches = null;
                                        matches = EfetuarBusca(expRegular, registro, pathArquivo);
               
                                        if (matches.Count > 0)
                                        {
                                            achou++;
                                        }
                                    }

                                    if (achou == 0)
                                    {
                                        addErro(0, String.Format(VALIDACAOREGISTROSOBRIGATORIOS, item.Key), item.Key, null);
                                    }
                                }
                                else
                                {
                                    expRegular = "(^" + item.Key + ")";
                                    matches = null;
                                    matches = EfetuarBusca(expRegular, item.Key, pathArquivo);
                                    if (matches != null)
                                    {
                                        if (matches.Count > 0)
                                        {
                                            addErro(0, String.Format(VALIDACAOREGISTROOCORRENCIAINCORRETA, item.Key), item.Key, null);
                                        }
                                    }
                                }
                            }
                        }

                        if (item.Key == "5220")
                        {
                            // Any 5200 line makes at least one 5220 line required.
                            expRegular = "^(5200)";
                            matches = EfetuarBusca(expRegular, item.Key, pathArquivo);
                            if (matches != null)
                            {
                                if (matches.Count > 0)
                                {
                                    expRegular = "(^" + item.Key + ")";
                                    matches = null;
                                    matches = EfetuarBusca(expRegular, item.Key, pathArquivo);
                                    if (matches != null)
                                    {
                                        if (matches.Count == 0)
                                        {
                                            addErro(0, String.Format(VALIDACAOREGISTROSOBRIGATORIOS, item.Key), item.Key, null);
                                        }
                                    }
                                }
                            }
                            matches = null;
                        }

                        if (item.Key == "5440")
                        {
                            // Any 5400 line makes at least one 5440 line required.
                            expRegular = "^(5400)";
                            matches = EfetuarBusca(expRegular, item.Key, pathArquivo);
                            if (matches != null)
                            {
                                if (matches.Count > 0)
                                {
                                    expRegular = "(^" + item.Key + ")";
                                    matches = null;
                                    matches = EfetuarBusca(expRegular, item.Key, pathArquivo);
                                    if (matches != null)
                                    {
                                        if (matches.Count == 0)
                                        {
                                            addErro(0, String.Format(VALIDACAOREGISTROSOBRIGATORIOS, item.Key), item.Key, null);
                                        }
                                    }
                                }
                            }
                            matches = null;
                        }

                        if (item.Key == "5640")
                        {
                            // Any 5600 line makes at least one 5640 line required.
                            expRegular = "^(5600)";
                            matches = EfetuarBusca(expRegular, item.Key, pathArquivo);
                            if (matches != null)
                            {
                                if (matches.Count > 0)
                                {
                                    expRegular = "(^" + item.Key + ")";
                                    matches = null;
                                    matches = EfetuarBusca(expRegular, item.Key, pathArquivo);
                                    if (matches != null)
                                    {
                                        if (matches.Count == 0)
                                        {
                                            addErro(0, String.Format(VALIDACAOREGISTROSOBRIGATORIOS, item.Key), item.Key, null);
                                        }
                                    }
                                }
                            }
                            matches = null;                           
                        }
                    }
                }
            }
        }
  
        /// <summary>
        /// Reads the whole file into one string and returns every match of the pattern, with ^
        /// anchoring at each line start. Each call reopens the file, so ValidarObrigatoriedade
        /// reads the file once per search it runs.
        /// </summary>
        private MatchCollection EfetuarBusca(string expRegular, string registro, string pathArquivo)
        {
            Regex regEx;
            MatchCollection matches = null;

            StreamReader file = new StreamReader(pathArquivo);           

            regEx = new Regex(expRegular, RegexOptions.Multiline);
            // A MatchCollection keeps the text it was built on, so closing the reader afterwards
            // doesn't affect Count or the matches.
            matches = regEx.Matches(file.ReadToEnd());

            file.Close();
            
            return matches;
        }

        #region Mostrar arquivo de erro
        /// <summary>
        /// Writes each CriticaTO as one UTF-8 line of the form Linha;Erro;TpRegistro;Campo, ended
        /// by an explicit CRLF whatever the platform.
        /// </summary>
        public void AddErroArquivo(List<CriticaTO> listaErros)
        {
            // The cap is tested once per batch. With ContadorErro at 990, a batch of 50 is still
            // written in full, leaving 1040, and every later batch is skipped.
            if (ContadorErro <= 1000)
            {
                // Append mode creates the file when it is absent and keeps existing lines. The
                // using block closes the file even if a write throws.
                using (StreamWriter sw = new StreamWriter(pathArquivoErro, true, Encoding.UTF8))
                {
                    foreach (var item in listaErros)
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.Append(item.Linha);
                        sb.Append(";");
                        sb.Append(item.Erro);
                        sb.Append(";");
                        sb.Append(item.TpRegistro);
                        sb.Append(";");
                        sb.Append(item.Campo);
                        sb.Append("\r\n");

                        sw.Write(sb.ToString());

                        ContadorErro += 1;
                    }
                }
            }
        }
        #endregion

        #region Metodo para criar a intancia da classe de acordo com o registro
        /// <summary>
        /// Counters, totals and remembered lines feed the validators of later lines, which is why
        /// calls must follow file order. A 0000 line adds to totalCabecalho, a 9999 line to
        /// totalRodape, and every other known code to totalRegistros.
        /// </summary>
        public void CriarInstanciaValidacao(string _line, int _nline, ref int totalCabecalho, ref int totalRegistros, ref int totalRodape)
        {
            //Limpando Instancia
            validadorRegistro = null;

            // The record code is the text before the first '|'. A line with no '|' uses the whole
            // line as its code and falls to the default case unless it is exactly a known code.
            string[] val = _line.Split('|');
            switch (val[0])
            {
                case "0000":
                    ValidadorRegistro = new RegistroZero();
                    Registro0000 = _line;
                    Contador0000++;
                    totalCabecalho++;
                    break;
                case "0001":
                    validadorRegistro = new RegistroUm();
                    registro0001 = _line;
                    Contador0001++;
                    totalRegistros++;
                    break;
                case "0150":
                    // The validator receives the 0150 list before this line is appended to it.
                    validadorRegistro = new RegistroCentoCinquenta(ListaRegistro150);
                    ListaRegistro150.Add(_line);
                    Contador0150++;
                    totalRegistros++;
                    // Hands the latest 0000 line to the validator by property name. The validator
                    // type must expose a public Registro0000 property, otherwise GetProperty
                    // returns null and SetValue throws NullReferenceException.
                    PropertyInfo property0150 = ValidadorRegistro.GetType().GetProperty("Registro0000");
                    property0150.SetValue(ValidadorRegistro, Registro0000, null);
                    break;
                case "0300":
                    // The validator receives the 0300 list before this line is appended to it.
                    validadorRegistro = new RegistroTrezentos(ListaRegistro0300);
                    ListaRegistro0300.Add(_line);
                    Contador0300++;
                    totalRegistros++;
                    break;
                case "0990":
                    validadorRegistro = new RegistroNovecentosNoventa();
                    Contador0990++;
                    totalRegistros++;
                    // The counter is bumped before TotalBloco0 is read, so the 0990 line counts
                    // itself: one 0001, two 0150, one 0300 plus this line give 5.
                    PropertyInfo property0990 = validadorRegistro.GetType().GetProperty("TotalBloco0");
                    property0990.SetValue(validadorRegistro, TotalBloco0, null);
                    break;
                case "5001":
                    validadorRegistro = new RegistroCincoMilUm();
                    Contador5001++;
                    totalRegistros++;
                    break;
                case "5200":
                    // The validator receives the 0150 lines and the earlier 5200 lines. This line
                    // joins the 5200 list only after that.
                    validadorRegistro = new RegistroCincoMilDuzentos(ListaRegistro150, ListaRegistroCincoMilDuzentos);
                    Contador5200++;
                    totalRegistros++;
                    // Updated before any later 5220 reads it, so each 5220 receives the 5200 line
                    // closest above it.
                    Registro5200 = _line;
                    ListaRegistroCincoMilDuzentos.Add(_line);
                    PropertyInfo property5200 = validadorRegistro.GetType().GetProperty("Registro0000");
                    property5200.SetValue(validadorRegistro, Registro0000, null);
                    break;
                case "5220":
                    validadorRegistro = new RegistroCincoMilDuzentosVinte(ListaRegistro0300);
                    Contador5220++;
                    totalRegistros++;
                    // If no 5200 came earlier, Registro5200 is null and the validator receives
                    // null.
                    PropertyInfo property5220 = ValidadorRegistro.GetType().GetProperty("Registro5200");
                    property5220.SetValue(ValidadorRegistro, Registro5200, null);
                    break;
                case "5240":
                    validadorRegistro = new RegistroCincoMilDuzentosQuarenta();
                    Contador5240++;
                    totalRegistros++;
                    break;
                case "5260":
                    validadorRegistro = new RegistroCincoMilDuzentosSessenta();
                    Contador5260++;
                    totalRegistros++;
                    break;
                case "5400":
                    // The validator receives the 0150, 5200 and 5400 lines seen so far. This line
                    // is appended to the 5400 list afterwards.
                    validadorRegistro = new RegistroCincoMilQuatrocentos(ListaRegistro150, ListaRegistroCincoMilDuzentos, ListaRegistroCincoMilQuatrocentos);
                    Contador5400++;
                    totalRegistros++;
                    Registro5400 = _line;
                    ListaRegistroCincoMilQuatrocentos.Add(_line);
                    PropertyInfo property5400 = validadorRegistro.GetType().GetProperty("Registro0000");
                    property5400.SetValue(validadorRegistro, Registro0000, null);
                    break;
                case "5440":
                    validadorRegistro = new RegistroCincoMilQuatrocentosQuarenta(listaRegistro0300);
                    Contador5440++;
                    totalRegistros++;
                    break;
                case "5460":
                    validadorRegistro = new RegistroCincoMilQuatrocentosSessenta();
                    Contador5460++;
                    totalRegistros++;
                    // Passes the nearest preceding 5400 line, or null if none came earlier.
                    PropertyInfo property5460 = validadorRegistro.GetType().GetProperty("Registro5400");
                    property5460.SetValue(validadorRegistro, Registro5400, null);
                    break; 
                case "5600":
                    // The validator receives the 0150, 5200, 5400 and earlier 5600 lines. This
                    // line is appended to the 5600 list afterwards.
                    validadorRegistro = new RegistroCincoMilSeiscentos(listaRegistro150, ListaRegistroCincoMilDuzentos, ListaRegistroCincoMilQuatrocentos, ListaRegistroCincoMilSeiscentos);
                    Contador5600++;
                    totalRegistros++;
                    ListaRegistroCincoMilSeiscentos.Add(_line);
                    PropertyInfo property5600 = validadorRegistro.GetType().GetProperty("Registro0000");
                    property5600.SetValue(validadorRegistro, Registro0000, null);
                    break;
                case "5640":
                    validadorRegistro = new RegistroCincoMilSeiscentosQuarenta(ListaRegistro0300);
                    Contador5640++;
                    totalRegistros++;
                    break;

                case "5800":
                    validadorRegistro = new RegistroCincoMilOitocentos();
                    Contador5800++;
                    totalRegistros++;
                    break;

                case "5990":
                    validadorRegistro = new RegistroCincoMilNovecentosNoventa();
                    Contador5990++;
                    totalRegistros++;
                    // Read after Contador5990 is bumped, so the 5990 line is part of its own block
                    // total.
                    PropertyInfo property5990 = validadorRegistro.GetType().GetProperty("TotalBloco5");
                    property5990.SetValue(validadorRegistro, TotalBloco5, null);
                    break;
                case "9001":
                    validadorRegistro = new RegistroNoveMilUm();
                    Contador9001++;
                    totalRegistros++;
                    break;
                case "9900":
                    validadorRegistro = new RegistroNoveMilNovecentos();
                    Contador9900++;
                    totalRegistros++;
                    break;
                case "9990":
                    ValidadorRegistro = new RegistroNoveMilNovecentosNoventa();
                    Contador9990++;
                    totalRegistros++;
                    // Includes this 9990 line in the block 9 total; 9999 is not part of it.
                    PropertyInfo property9990 = validadorRegistro.GetType().GetProperty("TotalBloco9");
                    property9990.SetValue(validadorRegistro, TotalBloco9, null);
                    break;
                case "9999":
                    validadorRegistro = new RegistroNoveMilNovecentosNoventaNove();
                    Contador9999++;
                    totalRodape++;
                    // TotalRegistros covers every counted line, 0000 and this 9999 among them.
                    PropertyInfo property9999 = validadorRegistro.GetType().GetProperty("TotalRegistros");
                    property9999.SetValue(validadorRegistro, TotalRegistros, null);
                    break;
                case "5480":
                    validadorRegistro = new RegistroCincoMilQuatrocentosOitenta();
                    // Adds to TotalBloco5 and TotalRegistros like the other block 5 codes.
                    contador5480++;
                    totalRegistros++;
                    break;
                default:
                    // For an unknown code the field REG is reported, no counter changes and
                    // ValidadorRegistro stays null, so the caller must check for null before using
                    // it.
                    addErro(_nline, String.Format(VALIDACAOCAMPO, _nline, null, "REG"), null, "REG");
                    break;
            }
        }
        #endregion

        #region Metodos para validacao personalizada do Mercosul

        /// <summary>
        /// Runs the 9900 checks against Arquivo: REG_BLC first, then QTD_REG_BLC.
        /// </summary>
        public void ValidacaoCampos()
        {
            ValidarRegistro9900Campo02();
            ValidarRegistro9900Campo03();
        }

        /// <summary> 
        /// Metodo para validar o campo COD_NCM do registro 0300
        /// </summary>
        private void ValidarRegistro0300Campo03()
        {
            // Flags every 0300 line whose third field, trimmed, is shared with another 0300 line.
            // Each duplicate line gets its own error, so two lines with the same value give two
            // errors. Lines whose value is empty are skipped.
            string value = string.Empty;
            int contador = 0;
            // The 0300 lines are collected once, so each duplicate lookup scans only them rather
            // than the whole file.
            List<string> registros0300 = arquivo.FindAll(s => s.Split('|')[0].ToString().Equals("0300"));

            foreach (var item in arquivo)
            {
                // 1-based position in Arquivo, used as the reported line number.
                contador += 1;

                value = item.Split('|')[0];

                if (value.Equals("0300"))
                {
                    // The count includes the line itself, hence the test for more than 1. A 0300
                    // line with fewer than three fields makes the [2] index throw
                    // IndexOutOfRangeException.
                    List<string> lstQuantidade = registros0300.FindAll(s => s.Split('|')[2].ToString().Trim() == item.Split('|')[2].ToString().Trim() && !String.IsNullOrEmpty(item.Split('|')[2].ToString().Trim()));
                    if (lstQuantidade.Count > 1)
                    {
                        addErro(contador, String.Format(VALIDACAOCAMPODUPLICADO, contador, "0300", "NCM"), "0300", "NCM");
                    }
                }
            }
        }

        /// <summary> 
        /// Metodo para validar o campo COD_MERC do registro 0300
        /// </summary>
        private void ValidarRegistro0300Campo02()
        {
            string value = string.Empty;
            int contador = 0;
            // Same duplicate rule as the third-field check, applied to the second field of 0300
            // lines.
            List<string> registros0300 = arquivo.FindAll(s => s.Split('|')[0].ToString().Equals("0300"));

            foreach (var item in arquivo)
            {
                contador += 1;

                value = item.Split('|')[0];

                if (value.Equals("0300"))
                {
                    List<string> lstQuantidade = registros0300.FindAll(s => s.Split('|')[1].ToString().Trim() == item.Split('|')[1].ToString().Trim() && !String.IsNullOrEmpty(item.Split('|')[1].ToString().Trim()));
                    if (lstQuantidade.Count > 1)
                    {
                        addErro(contador, String.Format(VALIDACAOCAMPODUPLICADO, contador, "0300", "COD_MERC"), "0300", "COD_MERC");
                    }
                }
            }
        }

        /// <summary> 
        /// Metodo para validar todos os campos do registro 5200
        /// </summary>
        private void ValidarRegistro5200Campo06()
        {
            // Checks 5200 lines for repeated documents. When the fourth field is 31 or 32, the
            // twelfth field must be unique among 5200 lines. Otherwise, the fifth and sixth fields
            // together must not equal those of another 5200 line whose fourth field is not 31 or
            // 32.
            string local = string.Empty;
            string value = string.Empty;
            string valor = string.Empty;
            string codRemetente = string.Empty;
            string tipoDocumento = string.Empty;
            string serie = string.Empty;
            string nroDocumento = string.Empty;

            int contador = 0;

            List<string> registros5200 = arquivo.FindAll(s => s.Split('|')[0].ToString().Equals("5200"));

            foreach (var item in Arquivo)
            {
                contador += 1;

                value = item.Split('|')[0].ToString();
                if (value.Equals("5200"))
                {
                    tipoDocumento = item.Split('|')[3].ToString();
                    if (tipoDocumento.Equals("31") || tipoDocumento.Equals("32"))
                    {
                        valor = item.Split('|')[11].ToString();
                        // The count includes the line itself, so two lines sharing the value get
                        // one error each.
                        List<string> lstQuantidade = registros5200.FindAll(s => s.Split('|')[11].ToString() == item.Split('|')[11].ToString());
                        if (lstQuantidade.Count > 1)
                        {
                            addErro(contador, String.Format(VALIDACAOCAMPODUPLICADO, contador, "5200", "Chave Acesso"), "5200", "Chave Acesso");
                        }
                    }
                    else
                    {
                        serie = item.Split('|')[4].ToString();
                        nroDocumento = item.Split('|')[5].ToString();

                        // One error is raised per matching other line: with three lines sharing a
                        // series and number, each of them gets two errors.
                        foreach (var item1 in registros5200)
                        {
                            if (!item1.Equals(item))
                            {
                                codRemetente = item1.Split('|')[3].ToString();
                                if (!codRemetente.Equals("31") && !codRemetente.Equals("32"))
                                {
                                    local = item1.Split('|')[4].ToString();
                                    valor = item1.Split('|')[5].ToString();

                                    if (local.Equals(serie) && valor.Equals(nroDocumento))
                                    {
                                        addErro(contador, String.Format(VALIDACAOCAMPODUPLICADO, contador, "5200", "Série/Número Documento"), "5200", "Série/Número Documento");
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary> 
        /// Método para validar o campo COD_REMETENTE do registro 5200
        /// </summary>
        private void ValidarRegistro5200Campo07()
        {
            // Each 5200 line's seventh field must equal, as an integer, the second field of some
            // 0150 line, so 12 and 0012 match. An empty or non-numeric field leaves the count at 0
            // and is reported.
            int value;
            int contadorCampo07 = 0;
            int contadorLinha = 0;
            int campoRegistro0150 = 0;

            foreach (var item in arquivo)
            {
                contadorLinha += 1;
                contadorCampo07 = 0;
                if (item.Split('|')[0].Equals("5200"))
                {
                    // Placeholder kept when the field is not numeric; it is compared only with
                    // 0150 values that did parse.
                    value = -1;
                    if (!String.IsNullOrEmpty(item.Split('|')[6].Trim()))
                    {
                        if (validarNumero(item.Split('|')[6].Trim()))
                        {
                            value = Int32.Parse(item.Split('|')[6]);
                        }
                        foreach (var registro0150 in arquivo)
                        {
                            if (registro0150.Split('|')[0].Equals("0150"))
                            {
                                campoRegistro0150 = -2;
                                if (!String.IsNullOrEmpty(registro0150.Split('|')[1]))
                                {
                                    if (validarApenasNumeroInteiro(registro0150.Split('|')[1].Trim()))
                                    {
                                        campoRegistro0150 = Int32.Parse(registro0150.Split('|')[1]);

                                        if (value.Equals(campoRegistro0150))
                                        {
                                            contadorCampo07 += 1;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    if (contadorCampo07.Equals(0))
                    {
                        addErro(contadorLinha, String.Format(VALIDACAOCAMPODESCRICAO, contadorLinha, "5200", "COD_REMETENTE", "Campo inválido."), "5200", "COD_REMETENTE");
                    }

                }
            }

        }

        /// <summary> 
        /// Método para validar o campo DT_E do registro 5200
        /// </summary>
        private void ValidarRegistro5200Campo08()
        {
            // Reads the period as MMYYYY from the fifth field of the first 0000 line and takes the
            // first day of that month. Each 5200 line's eighth field, read as DDMMYYYY with the
            // day dropped, must not fall in a later month.
            DateTime StartDate = DateTime.MinValue;
            DateTime dataEntrada;
            int month, ano;

            int contadorLinha = 0;

            foreach (string item in Arquivo)
            {
                if (item.Split('|')[0].Equals("0000"))
                {
                    if (validarDataMMYYYY(item.Split('|')[4]))
                    {
                        month = Int32.Parse(item.Split('|')[4].Substring(0, 2));
                        ano = Int32.Parse(item.Split('|')[4].Substring(2, 4));
                        StartDate = new DateTime(ano, month, 1);
                    }
                    // Stops at the first 0000 line. If its period is invalid, StartDate stays
                    // DateTime.MinValue and every 5200 line is reported.
                    break;
                }
            }

            foreach (string item in arquivo)
            {
                contadorLinha += 1;
                // Stays MaxValue when the date is invalid. MaxValue always compares later than the
                // period, so an invalid DT_E is reported as well.
                dataEntrada = DateTime.MaxValue;

                if (item.Split('|')[0].Equals("5200"))
                {
                    if (validarDataDDMMYYYY(item.Split('|')[7]))
                    {
                        month = Int32.Parse(item.Split('|')[7].Substring(2, 2));
                        ano = Int32.Parse(item.Split('|')[7].Substring(4, 4));
                        dataEntrada = new DateTime(ano, month, 1);
                    }
                    
                    // The comparison works by month: any day within the period's month passes, and
                    // any day in a later month fails.
                    if (dataEntrada.CompareTo(StartDate) > 0)
                    {
                        addErro(contadorLinha, String.Format(VALIDACAOCAMPODESCRICAO, contadorLinha, "5200", "DT_E", "Data de Entrada superior ao período informado no Registro 0000, Campo 05."), "5200", "DT_E");
                    }
                }
            }
        }

        /// <summary> 
        /// Método para validar o campo COD_MERC do registro 5220
        /// </summary>
        private void ValidarRegistro5220Campo03()
        {
            // Each 5220 line's third field must equal, as an integer, the second field of some
            // 0300 line. The check is skipped when the 5220 line's second field is 1604, or when
            // the most recent 5200 line's fourth field is 99.
            int value, codMercadoria;
            string indDI = string.Empty;
            int contador = 0;
            int contadorLinha = 0;
            foreach (var item in arquivo)
            {
                contadorLinha += 1;
                contador = 0;
                if (item.Split('|')[0].Equals("5200"))
                {
                    // indDI carries over to every following line until the next 5200. Before any
                    // 5200 it is empty, so the check runs.
                    indDI = item.Split('|')[3];
                }
                
                if (!indDI.Equals("99") && item.Split('|')[0].Equals("5220") && !item.Split('|')[1].Equals("1604"))
                {
                    // The two placeholders differ (-1 here, -2 for 0300 values), so a non-numeric
                    // 5220 value can't match a non-numeric 0300 value.
                    value = -1;
                    
                    if (validarNumero(item.Split('|')[2].Trim()))
                    {
                        value = Int32.Parse(item.Split('|')[2]);
                    }

                    foreach (var item1 in arquivo)
                    {
                        if (item1.Split('|')[0].Equals("0300"))
                        {
                            codMercadoria = -2;
                            if (validarNumero(item1.Split('|')[1].Trim()))
                            {
                                codMercadoria = Int32.Parse(item1.Split('|')[1]);
                            }
                            if (value.Equals(codMercadoria))
                            {
                                contador += 1;
                            }
                        }
                    }

                    if (contador.Equals(0))
                    {
                        addErro(contadorLinha, String.Format(VALIDACAOCAMPODESCRICAO, contadorLinha, "5220", "COD_MERC", "Código da Mercadoria não informado no registro 0300, campo 02."), "5220", "COD_MERC");
                    }
                }
            }
        }

        /// <summary> 
        /// Metodo para validar os campos do registro 5400
        /// </summary>
        private void ValidarRegistro5400Campo05()
        {
            // Repeated-document check for 5400 lines. It follows the 5200 one with every field
            // shifted one place left: the type is in the third field, the key in the eleventh, and
            // the series and number in the fourth and fifth.
            string local = string.Empty;
            string value = string.Empty;
            string valor = string.Empty;
            string codDestinatario = string.Empty;
            string tipoDocumento = string.Empty;
            string serie = string.Empty;
            string nroDocumento = string.Empty;

            int contador = 0;

            // Collects only the 5400 lines, and the outer loop runs over this list.
            List<string> registros5400 = arquivo.FindAll(s => s.Split('|')[0].ToString().Equals("5400"));

            foreach (var item in registros5400)
            {
                contador += 1;

                value = item.Split('|')[0].ToString();
                if (value.Equals("5400"))
                {
                    tipoDocumento = item.Split('|')[2];
                    if (tipoDocumento.Equals("31") || tipoDocumento.Equals("32"))
                    {
                        valor = item.Split('|')[10];
                        List<string> lstQuantidade = registros5400.FindAll(s => s.Split('|')[10].ToString() == item.Split('|')[10].ToString());
                        if (lstQuantidade.Count > 1)
                        {
                            addErro(contador, String.Format(VALIDACAOCAMPODUPLICADO, contador, "5200", "Chave Acesso"), "5200", "Chave Acesso");
                        }
                    }
                    else
                    {
                        serie = item.Split('|')[3].ToString();
                        nroDocumento = item.Split('|')[4].ToString();

                        foreach (var item1 in registros5400)
                        {
                            if (!item1.Equals(item))
                            {
                                codDestinatario = item1.Split('|')[2].ToString();
                                if (!codDestinatario.Equals("31") && !codDestinatario.Equals("32"))
                                {
                                    local = item1.Split('|')[3].ToString().Trim();
                                    valor = item1.Split('|')[4].ToString();

                                    if (local.Equals(serie) && valor.Equals(nroDocumento))
                                    {
                                        addErro(contador, String.Format(VALIDACAOCAMPODUPLICADO, contador, "5400", "Série/Número Documento"), "5400", "Série/Número Documento");
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary> 
        /// Método para validar o campo COD_DESTINATARIO do registro 5400
        /// </summary>
        private void ValidarRegistro5400Campo06()
        {
            // Each 5400 line's sixth field must equal the second field of some 0150 line as plain
            // text, with no trimming or integer parsing. So 12 doesn't match 0012 here, unlike in
            // the 5200 and 5600 checks.
            string value = string.Empty;
            string valor = string.Empty;
            int contador = 0;
            int contadorLinha = 0;

            foreach (string item in arquivo)
            {
                contadorLinha += 1;
                contador = 0;

                if (item.Split('|')[0].Equals("5400"))
                {
                    value = item.Split('|')[5];
                    foreach (string item1 in arquivo)
                    {
                        if (item1.Split('|')[0].Equals("0150"))
                        {
                            valor = item1.Split('|')[1];
                            if (value.Equals(valor))
                            {
                                contador += 1;
                            }
                        }

                    }

                    if (contador.Equals(0))
                    {
                        addErro(contadorLinha, String.Format(VALIDACAOCAMPODESCRICAO, contadorLinha, "5400", "COD_DESTINATARIO", "Campo inválido."), "5400", "COD_DESTINATARIO");
                    }
                }
            }
        }

        /// <summary> 
        /// Método para validar o campo IND_DI do registro 5440
        /// </summary>
        private void ValidarRegistro5440Campo03()
        {
            // Each 5440 line's third field must equal, as an integer, the second field of some
            // 0300 line. Unlike the 5220 check, no line is exempted.
            int value, codMercadoria;

            int contador = 0;
            int contadorLinha = 0;

            foreach (string item in arquivo)
            {
                contadorLinha += 1;
                contador = 0;
                if (item.Split('|')[0].Equals("5440"))
                {

                    // Different placeholders, -1 and -2, keep non-numeric values on the two sides
                    // from matching each other.
                    value = -1;
                    if (validarNumero(item.Split('|')[2].Trim()))
                    {
                        value = Int32.Parse(item.Split('|')[2]);
                    }

                    foreach (string item1 in arquivo)
                    {
                        if (item1.Split('|')[0].Equals("0300"))
                        {
                            codMercadoria = -2;
                            if (validarNumero(item1.Split('|')[1].Trim()))
                            {
                                codMercadoria = Int32.Parse(item1.Split('|')[1]);
                            }
                            if (value.Equals(codMercadoria))
                            {
                                contador += 1;
                            }
                        }
                    }

                    if (contador.Equals(0))
                    {
                        addErro(contadorLinha, String.Format(VALIDACAOCAMPODESCRICAO, contadorLinha, "5440", "COD_MERC", "Código da Mercadoria não informado no registro 0300, campo 02"), "5440", "COD_MERC");
                    }
                }
            }
        }

        /// <summary> 
        /// Método para validar os campos do registro 5600
        /// </summary>
        private void ValidarRegistro5600Campo05()
        {
            // Repeated-document check for 5600 lines. The type is in the third field, the key in
            // the tenth, and the series and number in the fourth and fifth. Counting and the
            // number of errors work as in the 5200 check.
            string local = string.Empty;
            string value = string.Empty;
            string valor = string.Empty;
            string codEmitente = string.Empty;
            string tipoDocumento = string.Empty;
            string serie = string.Empty;
            string nroDocumento = string.Empty;

            int contador = 0;

            List<string> registros5600 = arquivo.FindAll(s => s.Split('|')[0].ToString().Equals("5600"));

            foreach (var item in Arquivo)
            {
                contador += 1;

                value = item.Split('|')[0].ToString();
                if (value.Equals("5600"))
                {
                    tipoDocumento = item.Split('|')[2];
                    if (tipoDocumento.Equals("31") || tipoDocumento.Equals("32"))
                    {
                        valor = item.Split('|')[9];
                        List<string> lstQuantidade = registros5600.FindAll(s => s.Split('|')[9].ToString() == item.Split('|')[9].ToString());
                        if (lstQuantidade.Count > 1)
                        {
                            addErro(contador, String.Format(VALIDACAOCAMPODUPLICADO, contador, "5200", "Chave Acesso"), "5200", "Chave Acesso");
                        }
                    }
                    else
                    {
                        serie = item.Split('|')[3].ToString();
                        nroDocumento = item.Split('|')[4].ToString();

                        foreach (var item1 in registros5600)
                        {
                            if (!item1.Equals(item))
                            {
                                codEmitente = item1.Split('|')[2].ToString();
                                if (!codEmitente.Equals("31") && !codEmitente.Equals("32"))
                                {
                                    local = item1.Split('|')[3].ToString().Trim();
                                    valor = item1.Split('|')[4].ToString();

                                    if (local.Equals(serie) && valor.Equals(nroDocumento))
                                    {
                                        addErro(contador, String.Format(VALIDACAOCAMPODUPLICADO, contador, "5600", "Série/Número Documento"), "5600", "Série/Número Documento");
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary> 
        /// Método para validar o campo COD_EMITENTE do registro 5600
        /// </summary>
        private void ValidarRegistro5600Campo06()
        {
            // Each 5600 line's sixth field, trimmed, must equal as an integer the second field of
            // some 0150 line. An empty or non-numeric field finds no match and is reported.
            int value, campoRegistro0150;
            string codEmitente;
            int contadorCampo06 = 0;
            int contadorLinha = 0;

            foreach (var item in arquivo)
            {
                contadorLinha += 1;
                contadorCampo06 = 0;
                if (item.Split('|')[0].Equals("5600"))
                {
                    value = -1;
                    codEmitente = item.Split('|')[5].Trim();
                    if (!String.IsNullOrEmpty(codEmitente))
                    {
                        if (validarNumero(codEmitente))
                        {
                            value = Int32.Parse(codEmitente);
                        }
                        foreach (var registro0150 in arquivo)
                        {
                            if (registro0150.Split('|')[0].Equals("0150"))
                            {
                                campoRegistro0150 = -2;
                                if (!String.IsNullOrEmpty(registro0150.Split('|')[1]))
                                {
                                    if (validarApenasNumeroInteiro(registro0150.Split('|')[1].Trim()))
                                    {
                                        campoRegistro0150 = Int32.Parse(registro0150.Split('|')[1]);
                                        if (value.Equals(campoRegistro0150))
                                        {
                                            contadorCampo06 += 1;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    if (contadorCampo06.Equals(0))
                    {
                        addErro(contadorLinha, String.Format(VALIDACAOCAMPODESCRICAO, contadorLinha, "5600", "COD_EMITENTE", "Código do Emitente não está presente no registro 0150, campo 02."), "5440", "COD_EMITENTE");
                    }

                }
            }

        }

        /// <summary> 
        /// Método para validar o campo IND_DI do registro 5640
        /// </summary>
        private void ValidarRegistro5640Campo03()
        {
            // Same rule as the 5440 check, applied to 5640 lines: the third field must match a
            // 0300 second field as an integer.
            int value, codMercadoria;

            int contador = 0;
            int contadorLinha = 0;

            foreach (var item in arquivo)
            {
                contadorLinha += 1;
                contador = 0;

                if (item.Split('|')[0].Equals("5640"))
                {
                    value = -1;
                    if (validarNumero(item.Split('|')[2].Trim()))
                    {
                        value = Int32.Parse(item.Split('|')[2]);
                    }
                    foreach (var item1 in arquivo)
                    {
                        if (item1.Split('|')[0].Equals("0300"))
                        {
                            codMercadoria = -2;
                            if (validarNumero(item1.Split('|')[1].Trim()))
                            {
                                codMercadoria = Int32.Parse(item1.Split('|')[1]);
                            }
                            if (value.Equals(codMercadoria))
                            {
                                contador += 1;
                            }

                        }

                    }

                    if (contador.Equals(0))
                    {
                        addErro(contadorLinha, String.Format(VALIDACAOCAMPODESCRICAO, contadorLinha, "5640", "COD_MERC", "Código da Mercadoria não foi informado no registro 0300, campo 02"), "5640", "COD_MERC");
                    }
                }

            }
        }

        /// <summary>
        /// Método para validar o campo QTD_LIN_C do registro 5990
        /// </summary>
        private void ValidarRegistro5990Campo02()
        {
            // Counts lines of the twelve block 5 detail codes plus each 5990 line, then compares
            // the total with the 5990 line's second field. One 5001, two 5200, one 5220 and the
            // 5990 give 5, so 5990|5 passes.
            string value = string.Empty;
            // int.MinValue never equals a line count, so a file with no numeric 5990 value is
            // reported.
            int contador = int.MinValue;
            int valor = 0, contadorLinha = 0, linhaAuxiliar = 0;

            foreach (var item in arquivo)
            {
                linhaAuxiliar++;
                value = item.Split('|')[0];
                if (value.Equals("5001") || value.Equals("5200") || value.Equals("5220") || value.Equals("5240") || value.Equals("5260") || value.Equals("5400")
                    || value.Equals("5440") || value.Equals("5460") || value.Equals("5480") || value.Equals("5600") || value.Equals("5640") || value.Equals("5800"))
                {
                    valor++;
                }
                if (value.Equals("5990"))
                {
                    if (validarNumero(item.Split('|')[1].Trim()))
                    {
                        contador = Int32.Parse(item.Split('|')[1]);
                    }
                    else
                    {
                        addErro(contadorLinha, String.Format(VALIDACAOTIPOCAMPO, contadorLinha, "5990", "QTD_LIN_0", "Numérico"), "5990", "QTD_LIN_0");
                    }

                    valor += 1;
                    // Remembers the 5990 line's position so the final error points at it.
                    contadorLinha = linhaAuxiliar;
                }
            }

            if (!contador.Equals(valor))
            {
                addErro(contadorLinha, String.Format(VALIDACAOCAMPODESCRICAO, contadorLinha, "5990", "QTD_LIN_C", "Soma da quantidade de linhas dos registros 5001, 5200, 5220, 5240, 5260, 5400, 5440, 5460, 5480, 5600, 5640, 5800, 5990 inválido."), "5990", "QTD_LIN_C");
            }

        }

        /// <summary> 
        /// Método para validar o campo REG_BLC do registro 9900
        /// </summary>
        private void ValidarRegistro9900Campo02()
        {
            // Each 9900 line's second field must be the code of at least one line in Arquivo,
            // compared as exact text with each line's first field.
            string value = string.Empty; ;
            int contador = 0;
            int contadorLinha = 0;

            foreach (var item in arquivo)
            {
                contadorLinha += 1;
                if (item.Split('|')[0].Equals("9900"))
                {
                    value = item.Split('|')[1];
                    contador = 0;
                    // Rescans all of Arquivo for every 9900 line, so the time taken grows with the
                    // number of 9900 lines times the number of file lines.
                    foreach (var item1 in arquivo)
                    {
                        if (value.Equals(item1.Split('|')[0]))
                        {
                            contador += 1;
                        }
                    }

                    if (contador == 0)
                    {
                        addErro(contadorLinha, String.Format(VALIDACAOCAMPODESCRICAO, contadorLinha, "9900", "REG_BLC", "Registro " + value + " informado não corresponde a algum dos presentes no arquivo."), "9900", "REG_BLC");
                    }
                }
            }
        }

        /// <summary> 
        /// Método para validar todos os campos do registro 9900
        /// </summary>
        private void ValidarRegistro9900Campo03()
        {
            // Each 9900 line's third field must equal the number of lines whose code is its second
            // field: 9900|5200|3 needs exactly three lines starting with 5200|. A 9900 line for
            // code 9900 counts every 9900 line, itself included.
            string value;
            int valor;
            int contador = 0;
            int contadorLinha = 0;
            foreach (var item in arquivo)
            {
                contadorLinha += 1;
                contador = 0;
                if (item.Split('|')[0].Equals("9900"))
                {
                    value = item.Split('|')[1];

                    // A non-numeric count becomes -1, which can't equal a tally of zero or more,
                    // so it is reported.
                    valor = -1;
                    if (validarNumero(item.Split('|')[2].Trim()))
                    {
                        valor = Int32.Parse(item.Split('|')[2]);
                    }
                    
                    foreach (var item1 in arquivo)
                    {
                        if (value.Equals(item1.Split('|')[0]))
                        {
                            contador += 1;
                        }
                        
                    }
                    
                    if (!valor.Equals(contador))
                    {
                        addErro(contadorLinha, String.Format(VALIDACAOCAMPODESCRICAO, contadorLinha, "9900", "QTD_REG_BLC", "Soma do Registro " + value + " inválido."), "9900", "QTD_REG_BLC");

                    }

                }
            }
        }

        /// <summary> 
        /// Método para validar o campo QTD_LIN_9 do registro 9990
        /// </summary>
        private void ValidarRegistro9990Campo02()
        {
            // Counts 9001 and 9900 lines plus the 9990 line, then compares the total with the 9990
            // line's second field. One 9001, three 9900 and the 9990 give 5.
            string value = string.Empty;
            // Starts at 0, so when there is no 9990 line, an error appears only if 9001 or 9900
            // lines exist.
            int contador = 0;
            int valor = 0, contadorLinha = 0, linhaAuxiliar = 0;

            foreach (var item in Arquivo)
            {
                linhaAuxiliar += 1;

                value = item.Split('|')[0];
                if (value.Equals("9001") || value.Equals("9900"))
                {
                    valor += 1;
                }
                if (value.Equals("9990"))
                {

                    // A non-numeric value leaves -1, which can't equal a count of at least 1, so
                    // the final comparison reports it too.
                    contador = -1;
                    if (validarNumero(item.Split('|')[1].Trim()))
                    {
                        contador = Int32.Parse(item.Split('|')[1]);
                    }
                    else
                    {
                        addErro(contadorLinha, String.Format(VALIDACAOTIPOCAMPO, contadorLinha, "9990", "QTD_LIN_0", "Numérico"), "9990", "QTD_LIN_0");
                    }
                    valor += 1;
                    contadorLinha = linhaAuxiliar;
                }
            }

            if (!contador.Equals(valor))
            {
                addErro(contadorLinha, String.Format(VALIDACAOCAMPODESCRICAO, contadorLinha, "9990", "QTD_LIN_9", "Soma da quantidade de linhas dos registros 9001, 9900 e 9990 inválida."), "9990", "QTD_LIN_9");
            }
        }
        #endregion
    }
}

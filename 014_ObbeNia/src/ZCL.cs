/*
 * Parses an XML document into named statements: each child element of the first zcl or evretix:zcl
 * element becomes a Statement holding the element name, its text and its attributes. Statements
 * are kept both in document order and in a table keyed by name, and the wrapper classes read typed
 * values from a Statement's attributes or text.
 */
using System; 
using System.Xml;
using System.Collections;

namespace ObbeNia
{
	public class ZCL
	{
		public class Statement
		{
			private static readonly String kFirmwareUpdateStatementName="FirmwareUpdate";
			
			private string _name;
			private string _value;
			private Hashtable _parametersKeyedByName;
			
			public Statement()
			{
				_name=null;
				_parametersKeyedByName=new Hashtable();
			}
			
			public String Name
			{
				set {_name=value;}
				get {return _name;}
			}
			
			public String Value
			{
				set {_value=value;}
				get {return _value;}
			}
			
			public Hashtable ParametersKeyedByName
			{
				get {return _parametersKeyedByName;}
			}
			
			public void Dump()
			{
				Console.WriteLine("ZCL.Statement::Dump -- name=[{0}]",Name);
				if (_value!=null) Console.WriteLine("ZCL.Statement::Dump -- value=[{0}]",Value);
				
				foreach(string name in _parametersKeyedByName.Keys)
				{
					string value=_parametersKeyedByName[name] as string;
					Console.WriteLine("[{0}] => [{1}]",name,value);
				}
			}
			
			public bool IsFirmwareUpdate()
			{
				// Case-sensitive ordinal match against the fixed name; a statement with no name is
				// never a firmware update.
				if (this._name==null) return false;
				return this._name.Equals(kFirmwareUpdateStatementName);
			}
		}
		
		public class MatterhornUpdateStatement
		{
			public const string kName = "evretix:MssUpdate";
			
			private Statement _statement;
			
			private MatterhornUpdateStatement() { }
			public MatterhornUpdateStatement(Statement statement)
			{
				_statement=statement;
			}

			public Version Version
			{
				// Parses the version attribute with System.Version, so "2.1.0" works; a missing or
				// malformed attribute makes this getter throw.
				get {return new Version(_statement.ParametersKeyedByName["version"] as string);}
			}
			public String InstallerURI
			{
				get {return _statement.ParametersKeyedByName["mssInstallUrl"] as string;}
			}
			public String UpdaterURI
			{
				get {return _statement.ParametersKeyedByName["mssUpdateUrl"] as string;}
			}
		}
		
		public class UserAlertStatement
		{
			public const string kName = "evretix:UserAlert";
			
			private Statement _statement;
			
			private UserAlertStatement() { }
			public UserAlertStatement(Statement statement)
			{
				_statement=statement;
			}

			public String Text
			{
				get {return _statement.Value;}
			}
		}
		
		
		private ArrayList _statements;
		private Hashtable _statementsKeyedByName;
		
		public ZCL()
		{
			_statements=new ArrayList();
			_statementsKeyedByName=new Hashtable();
		}
		
		public ZCL(string data) : this()
		{
			Parse(data);
		}
		
		public ArrayList Statements
		{
			get {return _statements;}
		}
		
		private void Parse(string data)
		{
			_statements.Clear();
			_statementsKeyedByName.Clear();
			
			XmlDocument xmlDocument=new XmlDocument();
			// With no resolver, external DTDs and entities are not fetched while loading.
			xmlDocument.XmlResolver=null;
			
			try
			{
				xmlDocument.LoadXml(data);
			}
			catch
			{
				// Malformed input raises no exception here; the lists stay empty because of the
				// clears above.
				return;
			}
			
			XmlNodeList zclNodeList=xmlDocument.GetElementsByTagName("zcl");
			// GetElementsByTagName matches the qualified name, so a prefixed root is found only by
			// the second lookup.
			if (zclNodeList==null || zclNodeList.Count<=0)
			{
				zclNodeList=xmlDocument.GetElementsByTagName("evretix:zcl");
				if (zclNodeList==null || zclNodeList.Count<=0) throw new InvalidOperationException("Could not find the 'zcl' element");
			}
			
			// Only the first matching element is read, and its text, comment and other non-element
			// children are skipped.
			foreach(XmlNode zclNode in zclNodeList[0])
			{
				if (zclNode.NodeType!=XmlNodeType.Element) continue;
				Statement statement=new Statement();
				
				statement.Name=zclNode.Name;
				
				// InnerText joins the text of all descendants; an element with no text leaves
				// Value null.
				if (zclNode.InnerText!=null && zclNode.InnerText!=string.Empty)
					statement.Value=zclNode.InnerText;
				
				foreach(XmlAttribute attribute in zclNode.Attributes)
				{
					statement.ParametersKeyedByName[attribute.Name]=attribute.Value;
				}
				
				Add(statement);
			}
		}
		
		public Statement LookUpStatementForName(string name)
		{
			if (_statementsKeyedByName==null) return null;
			return _statementsKeyedByName[name] as Statement;
		}

		public void Dump()
		{
			Console.WriteLine("ZCL::Dump -- start");
			foreach(Statement statement in _statements) statement.Dump();
			Console.WriteLine("ZCL::Dump -- end");
		}
		
		private void Add(Statement statement)
		{
			_statements.Add(statement);
			// A later statement with the same name replaces the earlier one in the table, but the
			// list keeps both: two evretix:UserAlert elements give two list entries, and the
			// lookup returns the second.
			_statementsKeyedByName[statement.Name]=statement;
		}
	}
}

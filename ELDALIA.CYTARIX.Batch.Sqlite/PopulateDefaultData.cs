/*
 * Seeds a new SQLite database with its default lookup rows: the import file kinds, the delimiter
 * labels, two XML schema headers, the field definitions for each schema, and one outgoing mail
 * settings row. The constructor is the only entry point, and it calls the private seed methods in
 * a fixed order against the one connection it stores. Each seed method builds its values in
 * memory, prepares a single INSERT command and runs it once per value. The only link between
 * methods is the SchemaID that the definition inserts write as a literal, which is correct only
 * when the schema headers were inserted first into an empty table.
 */
using ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;

namespace ELDALIA.CYTARIX.Batch.Sqlite
{
    /// <summary>
    /// All the work happens in the constructor, and the class has no public methods. Creating an
    /// instance is the act of seeding, so an instance must be created only once per new database.
    /// </summary>
    public class PopulateDefaultData
    {
        /// <summary>
        /// This is the caller's connection, held only for use by the seed methods below.
        /// </summary>
        private SQLiteConnection DBconn { get;}
        /// <summary>
        /// Seeds a new database while it is being constructed. The caller owns the connection and
        /// must pass it already open; this class neither opens nor disposes it. No transaction is
        /// used, so each insert commits on its own, and a failure partway leaves the earlier tables
        /// filled. Running this twice against the same database inserts every row again.
        /// </summary>
        public PopulateDefaultData(SQLiteConnection dbConn)
        {
            // The connection must be stored before any seed method runs, because every one of them
            // builds its command from DBconn. Moving this assignment below the calls would hand
            // each command a null connection.
            this.DBconn = dbConn;

            // The schema rows must be inserted before either definition list, because the
            // definition inserts hard-code SchemaID 1 for request rows and 2 for response rows.
            // Those IDs only match if the request schema is the first row and the response schema
            // the second in an empty CytarixXmlSchemas table.
            JobFileTypes();
            // The two file-kind tables depend on nothing else, so their position only affects
            // their own rows. If a table assigns IDs in insert order, DELIMITED gets the first ID
            // and COMMA gets the first delimiter ID.
            JobFileTypeDelimitors();
            // Inserts the request header first and the response header second, which produces the
            // IDs 1 and 2 used below.
            CytarixXmlSchemas();
            // The request definitions are inserted before the response definitions, so their row
            // IDs come first.
            CytarixXmlShipmentRequest_SchemaDefinition();
            // These inserts need no rows from the file-kind tables, but they do need the response
            // header to already exist as the second schema row.
            CytarixXmlShipmentResponse_SchemaDefinition();
            // The mail settings have no dependency on the schema tables and could run at any point
            // in this sequence.
            SmtpSettings();
        }

        /// <summary>
        /// Writes the single outgoing mail row. The values are inlined as SQL literals rather than
        /// passed as parameters, and the port is stored as the text '587'.
        /// </summary>
        private void SmtpSettings()
        {
            // Because the values are written as literals inside the SQL text, changing any of them
            // means editing this string. A value that contains a single quote would have to double
            // it to keep the statement valid.
            string query = "INSERT INTO SmtpSettings (Server,Port,User,Pass,SendFromEmail) VALUES "
                + "('email-smtp.us-east-1.amazonaws.com','587','<SMTP_USER>','<SMTP_PASSWORD>','batch-sender@mail.example')";
            // The using block disposes only the command. The connection is not owned by the
            // command, so it stays open for the caller.
            using (SQLiteCommand cmd = new SQLiteCommand(query, this.DBconn))
            {
                // The affected-row count that ExecuteNonQuery returns is ignored. Errors are not
                // caught here, so a SQLiteException, such as one for a missing table, propagates
                // out of the constructor to the code that called new PopulateDefaultData.
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Seeds one row per delimiter option, in list order. The values are stored as plain
        /// labels, such as "TAB", rather than the delimiter characters.
        /// </summary>
        private void JobFileTypeDelimitors()
        {
            // The list order is the insert order, so COMMA is written first and FIXED WIDTH last,
            // for five rows in all. OTHER is a label with no character attached to it.
            List<string> jobFileTypeDelimitors = new List<string>
            {
                "COMMA",
                "PIPE",
                "TAB",
                "OTHER",
                "FIXED WIDTH"
            };

            // Each loop pass runs the same command text, with the value bound through @Delimitor.
            string query = "INSERT INTO JobFileTypeDelimitors (Delimitor) VALUES (@Delimitor)";
            // A single command object serves the whole loop, so the SQL text is prepared once and
            // executed once per label.
            using (SQLiteCommand cmd = new SQLiteCommand(query, this.DBconn))
            {
                // The loop makes five passes and runs one insert per pass.
                foreach (string type in jobFileTypeDelimitors)
                {
                    // DbType.String sends the label as text, so the column receives the word, for
                    // example "PIPE", rather than the "|" character.
                    cmd.Parameters.Add(new SQLiteParameter
                    {
                        ParameterName = "@Delimitor",
                        Value = type,
                        DbType = DbType.String
                    });
                    // An exception here ends the loop and the method. For example, if the TAB
                    // insert fails, the COMMA and PIPE rows stay in the table and the constructor
                    // stops before it seeds any schema rows.
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Seeds the accepted import file kinds, one row each.
        /// </summary>
        private void JobFileTypes()
        {
            // There are two kinds, inserted in this order: DELIMITED first, then EXCEL.
            List<string> jobFileTypes = new List<string>
            {
                "DELIMITED",
                "EXCEL"
            };

            // The single named parameter @FileType must match the name given to the
            // SQLiteParameter below, or the value is not bound.
            string query = "INSERT INTO JobFileTypes (FileType) VALUES (@FileType)";
            // The command is disposed at the end of the block. The caller's connection is left
            // open for the seed methods that follow.
            using (SQLiteCommand cmd = new SQLiteCommand(query, this.DBconn))
            {
                // The loop makes two passes, with one insert for each file kind.
                foreach (string type in jobFileTypes)
                {
                    // The file kind is bound as text, exactly as spelled in the list.
                    cmd.Parameters.Add(new SQLiteParameter
                    {
                        ParameterName = "@FileType",
                        Value = type,
                        DbType = DbType.String
                    });
                    // This runs the insert for the current file kind. An error here propagates
                    // before the delimiter table is touched, because JobFileTypeDelimitors is
                    // called after this method.
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Seeds the two schema headers. Their insert order decides the SchemaID values that the
        /// definition methods hard-code (request = 1, response = 2).
        /// </summary>
        private void CytarixXmlSchemas()
        {
            // The CytarixXmlSchemas model serves only as a holder for the values. Only its four
            // properties named in the INSERT are read.
            List<CytarixXmlSchemas> schemas = new List<CytarixXmlSchemas>()
            {
                new CytarixXmlSchemas
                {
                    // Enabled and IsRequest are stored as the text "True" or "False", not as
                    // SQLite integers, so readers must compare them as strings.
                    SchemaName = "Shipment Request",
                    Enabled = "True",
                    IsRequest = "True",
                    LastUpdated = DateTime.Now.ToString()
                },
                new CytarixXmlSchemas
                {
                    SchemaName = "Shipment Response",
                    Enabled = "True",
                    IsRequest = "False",
                    LastUpdated = DateTime.Now.ToString()
                }
            };
            // LastUpdated is stored as DateTime.Now.ToString(). That is local time in the current
            // culture's format, so the stored text differs between machines with different
            // regional settings.
            string query = "INSERT INTO CytarixXmlSchemas (SchemaName,LastUpdated,Enabled,IsRequest) VALUES (@SchemaName,@LastUpdated,@Enabled,@IsRequest)";
            // One command is reused for both schema rows, with four named parameters per
            // execution.
            using (SQLiteCommand cmd = new SQLiteCommand(query, this.DBconn))
            {
                // The loop makes two passes in list order: "Shipment Request" first, then
                // "Shipment Response". That order is what gives them SchemaID 1 and 2.
                foreach (CytarixXmlSchemas schema in schemas)
                {
                    // SchemaName is bound as text. It is the only human-readable label for the
                    // header row.
                    cmd.Parameters.Add(new SQLiteParameter
                    {
                        ParameterName = "@SchemaName",
                        Value = schema.SchemaName,
                        DbType = DbType.String
                    });
                    // Each object called DateTime.Now separately when the list was built, so the
                    // two rows can carry slightly different LastUpdated text if the clock ticked
                    // between the two calls.
                    cmd.Parameters.Add(new SQLiteParameter
                    {
                        ParameterName = "@LastUpdated",
                        Value = schema.LastUpdated,
                        DbType = DbType.String
                    });
                    // Enabled is "True" for both headers, so both schemas are seeded in the
                    // enabled state.
                    cmd.Parameters.Add(new SQLiteParameter
                    {
                        ParameterName = "@Enabled",
                        Value = schema.Enabled,
                        DbType = DbType.String
                    });
                    // IsRequest tells the two headers apart: "True" for the first row and "False"
                    // for the second.
                    cmd.Parameters.Add(new SQLiteParameter
                    {
                        ParameterName = "@IsRequest",
                        Value = schema.IsRequest,
                        DbType = DbType.String
                    });
                    // Two executions in total. After this, the definition methods can write
                    // SchemaID 1 and 2 against existing header rows.
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Seeds the field definitions for the shipment request schema, all written under SchemaID
        /// 1. Only the columns named in the INSERT are stored; Hidden is set on each object but is
        /// not part of the statement.
        /// </summary>
        private void CytarixXmlShipmentRequest_SchemaDefinition()
        {
          
            // The list holds 16 definitions. Nine have Required "true" and seven have "false".
            // Weight is the only entry with DataType "Decimal". CarrierCodeTrans is the only entry
            // with DataType "CustomAction", and its XPath field holds a "~"-prefixed dotted name
            // instead of an XML path. Its ParentNodeName "CustomActions" does not appear in any of
            // the paths in this list.
            List<CytarixXmlSchemaDefinition> schemaDefinitions = new List<CytarixXmlSchemaDefinition>()
            {
                //SHIPMENT REQUEST
                new CytarixXmlSchemaDefinition
                {
                    // Each XPath is absolute from the TelrinoShipRequest root. NodeName does not
                    // always equal the element the path selects; for example, AttentionTo reads
                    // Package/ReceiverName.
                    NodeName = "UserName",
                    NodeDisplayName = "UserName",
                    ParentNodeName = "TelrinoShipRequest",
                    DataType = "String",
                    XPath = "//TelrinoShipRequest/UserName",
                    Required = "true",
                    Description = "The user name to use when processing the transaction.",
                    Hidden = "False"
                },
                new CytarixXmlSchemaDefinition
                {
                    NodeName = "CarrierCode",
                    NodeDisplayName = "Carrier Code",
                    ParentNodeName = "TelrinoShipRequest",
                    DataType = "String",
                    XPath = "//TelrinoShipRequest/CarrierCode",
                    Required = "true",
                    Description = "Client Carrier/Service Code; used by Translation Custom Action. If the data is provided in the data file the column name must be 'CarrierCode'",
                    Hidden = "False"
                },
                new CytarixXmlSchemaDefinition
                {
                    NodeName = "CarrierCodeTrans",
                    NodeDisplayName = "CarrierCode",
                    ParentNodeName = "CustomActions",
                    DataType = "CustomAction",
                    XPath = "~ELDALIA.CYTARIX.Batch.CustomActions.CarrierCodeTranslation",
                    Required = "false",
                    Description = "Perfoms CarrierCode Translations",
                    Hidden = "True"
                },
                new CytarixXmlSchemaDefinition
                {
                    NodeName = "Weight",
                    NodeDisplayName = "Weight (LBS)",
                    ParentNodeName = "Package",
                    DataType = "Decimal",
                    XPath = "//TelrinoShipRequest/Packages/Package/Weight",
                    Required = "true",
                    Description = "The weight of the package.",
                    Hidden = "False"
                },
                new CytarixXmlSchemaDefinition
                {
                    NodeName = "CompanyName",
                    NodeDisplayName = "Company Name",
                    ParentNodeName = "Receiver",
                    DataType = "String",
                    XPath = "//TelrinoShipRequest/Receiver/CompanyName",
                    Required = "true",
                    Description = "The company name associated with the address.",
                    Hidden = "False"
                },
                new CytarixXmlSchemaDefinition
                {
                    NodeName = "AttentionTo",
                    NodeDisplayName = "Attention To",
                    ParentNodeName = "Package",
                    DataType = "String",
                    XPath = "//TelrinoShipRequest/Packages/Package/ReceiverName",
                    Required = "false",
                    Description = "Attention To associated with the address.",
                    Hidden = "False"
                },
                new CytarixXmlSchemaDefinition
                {
                    NodeName = "ReceiverPhone",
                    NodeDisplayName = "Receiver Phone",
                    ParentNodeName = "Package",
                    DataType = "String",
                    XPath = "//TelrinoShipRequest/Packages/Package/ReceiverPhone",
                    Required = "false",
                    Description = "Phone number associated with the address.",
                    Hidden = "False"
                },
                new CytarixXmlSchemaDefinition
                {
                    NodeName = "ReceiverEmail",
                    NodeDisplayName = "Receiver Email",
                    ParentNodeName = "Package",
                    DataType = "String",
                    XPath = "//TelrinoShipRequest/Packages/Package/ReceiverEmail",
                    Required = "false",
                    Description = "Email associated with the address.",
                    Hidden = "False"
                },
                new CytarixXmlSchemaDefinition
                {
                    NodeName = "ShipperReference",
                    NodeDisplayName = "Shipper Reference",
                    ParentNodeName = "Package",
                    DataType = "String",
                    XPath = "//TelrinoShipRequest/Packages/Package/ShipperReference",
                    Required = "false",
                    Description = "Shipping Reference",
                    Hidden = "False"
                },
                new CytarixXmlSchemaDefinition
                {
                    NodeName = "Street",
                    NodeDisplayName = "Address 1",
                    ParentNodeName = "Receiver",
                    DataType = "String",
                    XPath = "//TelrinoShipRequest/Receiver/Street",
                    Required = "true",
                    Description = "First line of the address.",
                    Hidden = "False"
                },
                new CytarixXmlSchemaDefinition
                {
                    NodeName = "Locale",
                    NodeDisplayName = "Address 2",
                    ParentNodeName = "Receiver",
                    DataType = "String",
                    XPath = "//TelrinoShipRequest/Receiver/Locale",
                    Required = "false",
                    Description = "Second line of the address.",
                    Hidden = "False"
                },
                new CytarixXmlSchemaDefinition
                {
                    NodeName = "Other",
                    NodeDisplayName = "Address 3",
                    ParentNodeName = "Receiver",
                    DataType = "String",
                    XPath = "//TelrinoShipRequest/Receiver/Other",
                    Required = "false",
                    Description = "Third line of the address.",
                    Hidden = "False"
                },
                new CytarixXmlSchemaDefinition
                {
                    NodeName = "City",
                    NodeDisplayName = "City",
                    ParentNodeName = "Receiver",
                    DataType = "String",
                    XPath = "//TelrinoShipRequest/Receiver/City",
                    Required = "true",
                    Description = "City of the address.",
                    Hidden = "False"
                },
                new CytarixXmlSchemaDefinition
                {
                    NodeName = "Region",
                    NodeDisplayName = "State",
                    ParentNodeName = "Receiver",
                    DataType = "String",
                    XPath = "//TelrinoShipRequest/Receiver/Region",
                    Required = "true",
                    Description = "The state or region of the address.",
                    Hidden = "False"
                },
                new CytarixXmlSchemaDefinition
                {
                    NodeName = "PostalCode",
                    NodeDisplayName = "Postal Code",
                    ParentNodeName = "Receiver",
                    DataType = "String",
                    XPath = "//TelrinoShipRequest/Receiver/PostalCode",
                    Required = "true",
                    Description = "The postal code or zip associated with the address.",
                    Hidden = "False"
                },
                new CytarixXmlSchemaDefinition
                {
                    NodeName = "Country",
                    NodeDisplayName = "Country",
                    ParentNodeName = "Receiver",
                    DataType = "String",
                    XPath = "//TelrinoShipRequest/Receiver/Country",
                    Required = "true",
                    Description = "The country code for the address.",
                    Hidden = "False"
                }
        


            };
            // The parameter name @Descripiton must be spelled the same here and where it is added
            // below, or the description will not bind. SchemaID 1 is the request schema inserted
            // first by CytarixXmlSchemas.
            string query = "INSERT INTO CytarixXmlSchemaDefinition (SchemaID,NodeName,Description,XPath,DataType,Required,NodeDisplayName,ParentNodeName) VALUES (1,@NodeName,@Descripiton,@XPath,@DataType,@Required,@NodeDisplayName,@ParentNodeName)";
            // SchemaID is a literal 1 in the SQL text rather than a parameter, so every row from
            // this command goes to the request schema. The other seven values come from named
            // parameters.
            using (SQLiteCommand cmd = new SQLiteCommand(query, this.DBconn))
            {
                // The loop makes 16 passes in list order, so UserName is written first and Country
                // last.
                foreach (CytarixXmlSchemaDefinition schemaDefinition in schemaDefinitions)
                {
                    // Parameters are bound by name, so the order of these Add calls does not have
                    // to follow the column order in the INSERT.
                    cmd.Parameters.Add(new SQLiteParameter
                    {
                        ParameterName = "@NodeName",
                        Value = schemaDefinition.NodeName,
                        DbType = DbType.String
                    });
                    // Description holds free text for display, and it is bound like every other
                    // value.
                    cmd.Parameters.Add(new SQLiteParameter
                    {
                        ParameterName = "@Descripiton",
                        Value = schemaDefinition.Description,
                        DbType = DbType.String
                    });
                    // The XPath string is stored exactly as given, including the "~"-prefixed
                    // value of the CustomAction entry. Nothing here checks that the value is a
                    // valid path.
                    cmd.Parameters.Add(new SQLiteParameter
                    {
                        ParameterName = "@XPath",
                        Value = schemaDefinition.XPath,
                        DbType = DbType.String
                    });
                    // DataType is stored as the text "String", "Decimal" or "CustomAction", not as
                    // a type code.
                    cmd.Parameters.Add(new SQLiteParameter
                    {
                        ParameterName = "@DataType",
                        Value = schemaDefinition.DataType,
                        DbType = DbType.String
                    });
                    // Required is stored as the lowercase text "true" or "false" for every entry
                    // in this list.
                    cmd.Parameters.Add(new SQLiteParameter
                    {
                        ParameterName = "@Required",
                        Value = schemaDefinition.Required,
                        DbType = DbType.String
                    });
                    // NodeDisplayName may differ from NodeName. For example, Street is shown as
                    // "Address 1" and Region as "State".
                    cmd.Parameters.Add(new SQLiteParameter
                    {
                        ParameterName = "@NodeDisplayName",
                        Value = schemaDefinition.NodeDisplayName,
                        DbType = DbType.String
                    });
                    // ParentNodeName is stored separately from the XPath. For example, Weight has
                    // parent "Package" while its path runs through Packages/Package.
                    cmd.Parameters.Add(new SQLiteParameter
                    {
                        ParameterName = "@ParentNodeName",
                        Value = schemaDefinition.ParentNodeName,
                        DbType = DbType.String
                    });
                    // Each execution adds one request definition. An error stops the loop, so the
                    // response definitions are never reached.
                    cmd.ExecuteNonQuery();
                }
            }

        }

        /// <summary>
        /// Seeds the field definitions for the shipment response schema, all written under SchemaID
        /// 2. Several NodeName values repeat under different parents, such as TotalCharge under
        /// Shipping and under Customer. The XPath is the value that tells these rows apart.
        /// </summary>
        private void CytarixXmlShipmentResponse_SchemaDefinition()
        {
           
            // The list holds 21 definitions. The first six have Required "true", the next fourteen
            // have "False", and the last, CarrierLabelGuid, has "false". Every entry has DataType
            // "String" except CarrierLabelGuid, which is "CustomAction". The response Weight is
            // therefore "String", while the request Weight is "Decimal". Only the last entry sets
            // Hidden. NodeDisplayName is not unique: "Total Shipping Cost" labels both the
            // Shipping TotalCharge and the Shipping ShippingCharge rows.
            List<CytarixXmlSchemaDefinition> schemaDefinitions = new List<CytarixXmlSchemaDefinition>()
            {
                //SHIPMENT RESPONSE
                new CytarixXmlSchemaDefinition
                {
                    // The Required values in this list mix "true", "False" and "false". Readers
                    // must compare them without regard to case.
                    NodeName = "ShipmentID",
                    NodeDisplayName = "Shipment ID",
                    ParentNodeName = "TelrinoShipResponse",
                    DataType = "String",
                    XPath = "//TelrinoShipResponse/ShipmentID",
                    Required = "true",
                    Description = "CYTARIX Shipment ID"
                },
                new CytarixXmlSchemaDefinition
                {
                    NodeName = "PackageID",
                    NodeDisplayName = "Package ID",
                    ParentNodeName = "Package",
                    DataType = "String",
                    XPath = "//TelrinoShipResponse/Packages/Package/PackageID",
                    Required = "true",
                    Description = "CYTARIX Package ID"
                },
                new CytarixXmlSchemaDefinition
                {
                    NodeName = "Weight",
                    NodeDisplayName = "Weight",
                    ParentNodeName = "TelrinoShipResponse",
                    DataType = "String",
                    XPath = "//TelrinoShipResponse/Weight",
                    Required = "true",
                    Description = "Total Shipment Weight"
                },
                new CytarixXmlSchemaDefinition
                {
                    NodeName = "WayBillNumber",
                    NodeDisplayName = "WayBill Number",
                    ParentNodeName = "Package",
                    DataType = "String",
                    XPath = "//TelrinoShipResponse/Packages/Package/WayBillNumber",
                    Required = "true",
                    Description = "Carrier tracking number"
                },
                new CytarixXmlSchemaDefinition
                {
                    NodeName = "PackageReference",
                    NodeDisplayName = "Package Reference",
                    ParentNodeName = "Package",
                    DataType = "String",
                    XPath = "//TelrinoShipResponse/Packages/Package/PackageReference",
                    Required = "true",
                    Description = "Package Reference"
                },
                new CytarixXmlSchemaDefinition
                {
                    NodeName = "ShipperReference",
                    NodeDisplayName = "Shipper Reference",
                    ParentNodeName = "Package",
                    DataType = "String",
                    XPath = "//TelrinoShipResponse/Packages/Package/ShipperReference",
                    Required = "true",
                    Description = "Shipper Reference"
                },
                new CytarixXmlSchemaDefinition
                {
                    NodeName = "TotalCharge",
                    NodeDisplayName = "Total Shipping Cost",
                    ParentNodeName = "Shipping",
                    DataType = "String",
                    XPath = "//TelrinoShipResponse/Shipping/TotalCharge",
                    Required = "False",
                    Description = "Total shipment costs"
                },
                new CytarixXmlSchemaDefinition
                {
                    NodeName = "AccessorialCharge",
                    NodeDisplayName = "Total Accessorial Cost",
                    ParentNodeName = "Shipping",
                    DataType = "String",
                    XPath = "//TelrinoShipResponse/Shipping/AccessorialCharge",
                    Required = "False",
                    Description = "Total Accessorial costs"
                },
                new CytarixXmlSchemaDefinition
                {
                    NodeName = "ShippingCharge",
                    NodeDisplayName = "Total Shipping Cost",
                    ParentNodeName = "Shipping",
                    DataType = "String",
                    XPath = "//TelrinoShipResponse/Shipping/ShippingCharge",
                    Required = "False",
                    Description = "Total Shipping costs"
                },
                new CytarixXmlSchemaDefinition
                {
                    NodeName = "TotalCharge",
                    NodeDisplayName = "Total Customer Shipping Cost",
                    ParentNodeName = "Customer",
                    DataType = "String",
                    XPath = "//TelrinoShipResponse/Customer/TotalCharge",
                    Required = "False",
                    Description = "Total customer shipment costs"
                },
                new CytarixXmlSchemaDefinition
                {
                    NodeName = "AccessorialCharge",
                    NodeDisplayName = "Total Customer Accessorial Cost",
                    ParentNodeName = "Customer",
                    DataType = "String",
                    XPath = "//TelrinoShipResponse/Customer/AccessorialCharge",
                    Required = "False",
                    Description = "Total customer Accessorial costs"
                },
                new CytarixXmlSchemaDefinition
                {
                    NodeName = "ShippingCharge",
                    NodeDisplayName = "Total Customer Shipping Cost",
                    ParentNodeName = "Customer",
                    DataType = "String",
                    XPath = "//TelrinoShipResponse/Customer/ShippingCharge",
                    Required = "False",
                    Description = "Total customer Shipping costs"
                },
                new CytarixXmlSchemaDefinition
                {
                    NodeName = "City",
                    NodeDisplayName = "Receiver City",
                    ParentNodeName = "Receiver",
                    DataType = "String",
                    XPath = "//TelrinoShipResponse/Receiver/City",
                    Required = "False",
                    Description = "Receiver City"
                },
                new CytarixXmlSchemaDefinition
                {
                    NodeName = "CompanyName",
                    NodeDisplayName = "Receiver Company",
                    ParentNodeName = "Receiver",
                    DataType = "String",
                    XPath = "//TelrinoShipResponse/Receiver/CompanyName",
                    Required = "False",
                    Description = "Receiver Company Name"
                },
                new CytarixXmlSchemaDefinition
                {
                    NodeName = "Country",
                    NodeDisplayName = "Receiver Country",
                    ParentNodeName = "Receiver",
                    DataType = "String",
                    XPath = "//TelrinoShipResponse/Receiver/Country",
                    Required = "False",
                    Description = "Receiver Country"
                },
                new CytarixXmlSchemaDefinition
                {
                    NodeName = "PostalCode",
                    NodeDisplayName = "Receiver Postal Code",
                    ParentNodeName = "Receiver",
                    DataType = "String",
                    XPath = "//TelrinoShipResponse/Receiver/PostalCode",
                    Required = "False",
                    Description = "Receiver Postal Code"
                },
                new CytarixXmlSchemaDefinition
                {
                    NodeName = "Region",
                    NodeDisplayName = "Receiver Region",
                    ParentNodeName = "Receiver",
                    DataType = "String",
                    XPath = "//TelrinoShipResponse/Receiver/Region",
                    Required = "False",
                    Description = "Receiver Region"
                },
                new CytarixXmlSchemaDefinition
                {
                    NodeName = "Street",
                    NodeDisplayName = "Receiver Street",
                    ParentNodeName = "Receiver",
                    DataType = "String",
                    XPath = "//TelrinoShipResponse/Receiver/Street",
                    Required = "False",
                    Description = "Receiver Street"
                },
                new CytarixXmlSchemaDefinition
                {
                    NodeName = "RegionName",
                    NodeDisplayName = "Receiver Region Name",
                    ParentNodeName = "Receiver",
                    DataType = "String",
                    XPath = "//TelrinoShipResponse/Receiver/RegionName",
                    Required = "False",
                    Description = "Receiver Region Name"
                },
                new CytarixXmlSchemaDefinition
                {
                    NodeName = "CountryName",
                    NodeDisplayName = "Receiver Country Name",
                    ParentNodeName = "Receiver",
                    DataType = "String",
                    XPath = "//TelrinoShipResponse/Receiver/CountryName",
                    Required = "False",
                    Description = "Receiver Country Name"
                },
                //Custom Actions output 
                new CytarixXmlSchemaDefinition
                {
                    NodeName = "CarrierLabelGuid",
                    NodeDisplayName = "Carrier Label Guid",
                    ParentNodeName = "CustomActions",
                    DataType = "CustomAction",
                    XPath = "~ELDALIA.CYTARIX.Batch.CustomActions.CarrierLabel",
                    Required = "false",
                    Description = "Gets the Carrier Label Guid from the Output nodes",
                    Hidden="True"
                }


            };
            // SchemaID 2 is the response schema, which is the second row inserted by
            // CytarixXmlSchemas. @Descripiton keeps the same spelling as the query in the request
            // method.
            string query = "INSERT INTO CytarixXmlSchemaDefinition (SchemaID,NodeName,Description,XPath,DataType,Required,NodeDisplayName,ParentNodeName) VALUES (2,@NodeName,@Descripiton,@XPath,@DataType,@Required,@NodeDisplayName,@ParentNodeName)";
            // SchemaID is the literal 2, so all 21 rows attach to the "Shipment Response" header.
            using (SQLiteCommand cmd = new SQLiteCommand(query, this.DBconn))
            {
                // The binding steps are the same as in the request method; only the list and the
                // SchemaID differ.
                foreach (CytarixXmlSchemaDefinition schemaDefinition in schemaDefinitions)
                {
                    // NodeName is bound as text. Here it can repeat across rows, for example
                    // TotalCharge, AccessorialCharge and ShippingCharge each appear twice.
                    cmd.Parameters.Add(new SQLiteParameter
                    {
                        ParameterName = "@NodeName",
                        Value = schemaDefinition.NodeName,
                        DbType = DbType.String
                    });
                    // The description text is bound under the same parameter name as in the INSERT
                    // above.
                    cmd.Parameters.Add(new SQLiteParameter
                    {
                        ParameterName = "@Descripiton",
                        Value = schemaDefinition.Description,
                        DbType = DbType.String
                    });
                    // For the Shipping and Customer charge rows, the XPath is the only value that
                    // separates two rows with the same NodeName, for example /Shipping/TotalCharge
                    // versus /Customer/TotalCharge.
                    cmd.Parameters.Add(new SQLiteParameter
                    {
                        ParameterName = "@XPath",
                        Value = schemaDefinition.XPath,
                        DbType = DbType.String
                    });
                    // DataType is stored as text. For CarrierLabelGuid it is "CustomAction", and
                    // that row's XPath holds a "~"-prefixed dotted name.
                    cmd.Parameters.Add(new SQLiteParameter
                    {
                        ParameterName = "@DataType",
                        Value = schemaDefinition.DataType,
                        DbType = DbType.String
                    });
                    // The Required text is stored with whatever casing the list gave it, so both
                    // "False" and "false" end up in this column.
                    cmd.Parameters.Add(new SQLiteParameter
                    {
                        ParameterName = "@Required",
                        Value = schemaDefinition.Required,
                        DbType = DbType.String
                    });
                    // Display names here are prefixed with "Receiver" or "Customer" for some
                    // fields, such as "Receiver City", to keep them distinct from the request
                    // labels.
                    cmd.Parameters.Add(new SQLiteParameter
                    {
                        ParameterName = "@NodeDisplayName",
                        Value = schemaDefinition.NodeDisplayName,
                        DbType = DbType.String
                    });
                    // ParentNodeName values in this list are TelrinoShipResponse, Package,
                    // Shipping, Customer, Receiver and CustomActions.
                    cmd.Parameters.Add(new SQLiteParameter
                    {
                        ParameterName = "@ParentNodeName",
                        Value = schemaDefinition.ParentNodeName,
                        DbType = DbType.String
                    });
                    // Each execution adds one response definition. After the last of the 21
                    // passes, the constructor moves on to the mail settings insert.
                    cmd.ExecuteNonQuery();
                }
            }
        }
    }
}

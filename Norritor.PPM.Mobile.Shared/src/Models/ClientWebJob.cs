/*
 * Records a dated job run. Its per-country detail list is not stored in the table.
 */
using System;
using System.Collections.Generic;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class ClientWebJob
    {
        public int Id { get; set; }

        public DateTime JobDate { get; set; }

        [SQLite.Ignore]
        public List<ClientWebJobDetails> ClientWebJobCountryDetails { get; set; }
    }
}

/*
 * One configuration row: a Realm and Name pair with a string Value. CreatedDate and UpdatedDate,
 * which the repository sets, come from the base model.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ConfigurationService.Repository.Data
{
    public class Properties: DorriNo.Common.Db.BaseModel
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public Guid Id { get; set; }

        public string Realm { get; set; }

        public string Name { get; set; }

        public string Value { get; set; }

        public DateTime Updated { get; set; }    
    }
}

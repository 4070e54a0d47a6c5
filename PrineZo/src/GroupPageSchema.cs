namespace PrineZo
{

    /// <summary>
    /// The tables a church's own copies of its class pages live in on its own database.
    /// </summary>
    public static class GroupPageSchema
    {
        /// <summary>The copies themselves: what each class shows, its two topics, and which fields show at all.</summary>
        public static readonly string[] Tables =
        [
            // Every field a leader may choose to show defaults to showing.
            """
            CREATE TABLE IF NOT EXISTS group_pages (
              group_type VARCHAR(32) NOT NULL,
              group_id INT NOT NULL,
              show_map TINYINT(1) NOT NULL DEFAULT 1,
              show_time TINYINT(1) NOT NULL DEFAULT 1,
              show_ages TINYINT(1) NOT NULL DEFAULT 1,
              show_teacher TINYINT(1) NOT NULL DEFAULT 1,
              show_study TINYINT(1) NOT NULL DEFAULT 1,
              show_activities TINYINT(1) NOT NULL DEFAULT 1,
              show_photos TINYINT(1) NOT NULL DEFAULT 1,
              show_prayer TINYINT(1) NOT NULL DEFAULT 1,
              study_text TEXT NULL,
              activities_text TEXT NULL,
              PRIMARY KEY (group_type, group_id)
            ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4
            """,
            // Photographs are stored in the database itself, with who uploaded and who approved them.
            """
            CREATE TABLE IF NOT EXISTS group_page_photos (
              photo_id INT AUTO_INCREMENT PRIMARY KEY,
              group_type VARCHAR(32) NOT NULL,
              group_id INT NOT NULL,
              image_blob MEDIUMBLOB NULL,
              mime VARCHAR(64) NULL,
              caption VARCHAR(255) NULL,
              uploaded_by INT NULL,
              uploaded_name VARCHAR(120) NULL,
              uploaded_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
              approved TINYINT(1) NOT NULL DEFAULT 0,
              approved_by INT NULL,
              approved_name VARCHAR(120) NULL,
              approved_at DATETIME NULL,
              sort_order INT NOT NULL DEFAULT 0,
              KEY idx_group_page_photos (group_type, group_id, approved)
            ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4
            """,
            // The audit trail behind a class page: one row per field changed, with its old and new text.
            """
            CREATE TABLE IF NOT EXISTS group_page_edits (
              edit_id INT AUTO_INCREMENT PRIMARY KEY,
              group_type VARCHAR(32) NOT NULL,
              group_id INT NOT NULL,
              field_name VARCHAR(32) NOT NULL,
              old_text MEDIUMTEXT NULL,
              new_text MEDIUMTEXT NULL,
              person_id INT NULL,
              person_name VARCHAR(120) NULL,
              changed_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
              KEY idx_group_page_edits (group_type, group_id, edit_id)
            ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4
            """,
        ];
    }
}

CREATE TABLE lectura_archivo (tipo_archivo varchar(20), archivo varchar(260), linea int, contenido text);

-- Tables of vendas_db that the dashboard's queries read.
CREATE TABLE VendaC (
    TotalVenda DECIMAL(18,2) NOT NULL,
    DataMovimento DATETIME NOT NULL
);

CREATE TABLE OrdemServicoC (
    TotalOS DECIMAL(18,2) NOT NULL,
    DataFechamento DATETIME NOT NULL
);

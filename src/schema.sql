-- The tables that valnoto.Models.DemoAgentsContext maps, and the six agent types.
CREATE TABLE agent_type (
    id serial PRIMARY KEY,
    title text NOT NULL
);

CREATE TABLE agent (
    id serial PRIMARY KEY,
    title text NOT NULL,
    agent_type_id integer NOT NULL REFERENCES agent_type (id),
    address text,
    inn text,
    kpp text,
    director_name text,
    phone text,
    email text,
    logo text,
    priority integer NOT NULL
);

CREATE TABLE product (
    id serial PRIMARY KEY,
    min_cost_for_agent numeric(10, 2) NOT NULL
);

CREATE TABLE product_sale (
    id serial PRIMARY KEY,
    agent_id integer NOT NULL REFERENCES agent (id),
    product_id integer NOT NULL REFERENCES product (id),
    sale_date date NOT NULL,
    product_count integer NOT NULL
);

INSERT INTO agent_type (title) VALUES ('ООО'), ('МФО'), ('ЗАО'), ('МКК'), ('ПАО'), ('ОАО');
